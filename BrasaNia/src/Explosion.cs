/*
 * Runs a sprite-sheet explosion animation: Explode advances a floating frame counter by
 * ExplosionSpeed on each call and sets MarkForRemoval once the counter reaches MaxFrame. Size is
 * read from the sprite's frame 0 when the object is constructed. CenterPosition offsets Position
 * by half that size. SetupExplosionSprite loads one of eleven explosion textures into a shared
 * Sprite and cuts a 5x5 grid of frames from it. So the sprite must be set up before an Explosion
 * is built from it.
 */
using Microsoft.Xna.Framework;
using GameLibrary;
using Microsoft.Xna.Framework.Content;

namespace BrasaNia
{
    public class Explosion
    {
        Images m_ExplosionImage = Images.EXPLOSION0;
        public Images Image
        {
            set { m_ExplosionImage = value; }
            get { return m_ExplosionImage; }
        }

        int m_nSizeX;
        int m_nSizeY;
        public int SizeX { get { return m_nSizeX; } }
        public int SizeY { get { return m_nSizeY; } }
        /// <summary>
        /// Fractional frame index, so speeds below 1 hold each sheet cell for several calls.
        /// </summary>
        public float Frame;
        /// <summary>
        /// Equals the 25 cells that SetupExplosionSprite adds (5 rows of 5).
        /// </summary>
        float MaxFrame = 25;
        public Vector2 Position = Vector2.Zero;
        public float ScaleFactor = DefaultScaleFactor;
        public float ExplosionSpeed = DefaultExplosionSpeed;
        public Sprite thisSprite;
        public bool MarkForRemoval;

        public const float DefaultScaleFactor = 1.0f;
        public const float DefaultExplosionSpeed = 0.3f;

        Vector2 m_CenterPosition = Vector2.Zero;
        public Vector2 CenterPosition
        {
            get
            {
                // Position is copied into the cached field before the offset is added, so Position
                // itself is not changed. Integer division truncates: a 62-pixel frame gives an
                // offset of 31.
                m_CenterPosition = Position;
                m_CenterPosition.X += this.SizeX / 2;
                m_CenterPosition.Y += this.SizeY / 2;
                return m_CenterPosition;
            }
        }

        public Explosion(Images thisImage, Sprite sprite)
        {
            Image = thisImage;
            thisSprite = sprite;

            // The sprite must already hold at least frame 0. A sheet from SetupExplosionSprite
            // gives 62x62 here, because each 64-pixel cell is inset by one pixel on every side.
            m_nSizeX = thisSprite.GetFrameWidth(0);
            m_nSizeY = thisSprite.GetFrameHeight(0);
        }

        public void Explode()
        {
            // With the default speed of 0.3, 25/0.3 is about 83.3, so removal is flagged on about
            // the 84th call. Frame keeps growing if Explode is called after that.
            Frame += ExplosionSpeed;
            if (Frame >= MaxFrame)
                MarkForRemoval = true;
        }

        public static void SetupExplosionSprite(Game1 theGame, Images ImageNum, Sprite ExplosionSprite)
        {
            // Each Images value from EXPLOSION0 to EXPLOSION10 maps to its own texture path under
            // Graphics.
            switch (ImageNum)
            {
                case Images.EXPLOSION0:
                    ExplosionSprite.Load(theGame.Content, "Graphics\\explosion0");
                    break;
                case Images.EXPLOSION1:
                    ExplosionSprite.Load(theGame.Content, "Graphics\\explosion1");
                    break;
                case Images.EXPLOSION2:
                    ExplosionSprite.Load(theGame.Content, "Graphics\\explosion2");
                    break;
                case Images.EXPLOSION3:
                    ExplosionSprite.Load(theGame.Content, "Graphics\\explosion3");
                    break;
                case Images.EXPLOSION4:
                    ExplosionSprite.Load(theGame.Content, "Graphics\\explosion4");
                    break;
                case Images.EXPLOSION5:
                    ExplosionSprite.Load(theGame.Content, "Graphics\\explosion5");
                    break;
                case Images.EXPLOSION6:
                    ExplosionSprite.Load(theGame.Content, "Graphics\\explosion6");
                    break;
                case Images.EXPLOSION7:
                    ExplosionSprite.Load(theGame.Content, "Graphics\\explosion7");
                    break;
                case Images.EXPLOSION8:
                    ExplosionSprite.Load(theGame.Content, "Graphics\\explosion8");
                    break;
                case Images.EXPLOSION9:
                    ExplosionSprite.Load(theGame.Content, "Graphics\\explosion9");
                    break;
                case Images.EXPLOSION10:
                    ExplosionSprite.Load(theGame.Content, "Graphics\\explosion10");
                    break;
                default:
                    // Returns before any frames are added, so a non-explosion image leaves the
                    // sprite unloaded and without frames.
                    return;
            }

            int x = 0;
            int y = 0;
            int Width = 64;
            int Height = 64;

            // Steps 0, 64, 128, 192 and 256 on each axis give 25 frames, added row by row. Each
            // frame is shrunk to 62x62 and offset by one pixel, which keeps neighbouring cells out
            // of the frame.
            for (y = 0; y < 320; y += Height)
                for (x = 0; x < 320; x += Width)
                    ExplosionSprite.AddFrame(x + 1, y + 1, Width - 2, Height - 2);
        }
    }
}
