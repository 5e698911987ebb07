/*
 * Shows a popup box that is drawn only while Visible is set. If there is a background sprite, its
 * whole texture is drawn at its natural size. If there is none, a 1x1 light-gray texture is made
 * on the graphics device and stretched to Width by Height, which defaults to 40 by 40. SetSprite
 * is the single place that swaps the background, resizes the window and releases any gray texture
 * made earlier. Position changes made through the property or SetPosition both call the
 * OnChangePosition hook so subclasses can move their own contents.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameLibrary
{
    /// <summary>
    /// Infowindow is a popup box where the caller can draw icons
    /// </summary>
    public class InfoWindow
    {
        private Game game;
        private Sprite BgSprite;
        private Texture2D DefaultTexture; // if no sprite given, just show a gray bg
        public bool Visible;
        /// <summary>
        /// Width and Height size the gray rectangle; with a sprite they take frame 0's size but are
        /// not used when drawing it.
        /// </summary>
        public int Height;
        public int Width;
        private Color TintColor;
        private Vector2 m_Position = Vector2.Zero;
        /// <summary>
        /// With no tint given, the window is drawn untinted (white).
        /// </summary>
        public InfoWindow(Game theGame)
        {
            this.game = theGame;
            // The game must be stored first, because SetSprite(null) reads game.GraphicsDevice to
            // build the gray texture.
            this.SetSprite(null);
            this.TintColor = Color.White;
        }
        public InfoWindow(Game theGame,Sprite bg, Color tintColor)
        {
            this.game = theGame;
            this.SetSprite(bg);
            this.TintColor = tintColor;
        }
        /// <summary>
        /// Releases only the gray texture this window made, never the sprite's texture; nulling it
        /// makes a second call do nothing.
        /// </summary>
        public void DisposeTexture()
        {
            if (this.DefaultTexture != null)
            {
                this.DefaultTexture.Dispose();
                this.DefaultTexture = null;
            }
        }
        ~InfoWindow()
        {
            this.DisposeTexture();
        }
        public void SetSprite(Sprite bg)
        {
            this.BgSprite = bg;

            // Dropping the old gray texture first keeps repeated SetSprite calls from leaving
            // textures behind, including when switching to a real sprite.
            this.DisposeTexture();

            if (bg == null)// no bg sprite provided
            {
                this.Height = 40;
                this.Width = 40;

                this.DefaultTexture = new Texture2D(game.GraphicsDevice , 1, 1); // default texture is 1x1 -- scale parent to fit bgs
                Color[] colorData = new Color[1];
                for (int i = 0; i < colorData.Length; ++i)
                    colorData[i] = Color.LightGray;
                DefaultTexture.SetData(colorData);
            }
            else
            {
                // A sprite with no frames reports 0 here, giving a 0x0 window.
                this.Height = bg.GetFrameHeight(0);
                this.Width = bg.GetFrameWidth(0);
            }
        }
        public void Show()
        {
            this.Visible = true;
        }
        public void Hide()
        {
            this.Visible = false;
        }
        public Vector2 Position
        {
            get { return m_Position; }
            set {
                m_Position = value;
                this.OnChangePosition();
            }
        }
        public virtual void SetPosition(int X,int Y)
        {
            // m_Position is a struct field, so X and Y are changed in place before the hook runs.
            m_Position.X = X;
            m_Position.Y = Y;
            this.OnChangePosition();
        }

        protected virtual void OnChangePosition()
        {
            // children could respond to this, to adjust child objects
        }

        
        public void Draw(SpriteBatch sb)
        {
            this.Draw(sb, this.Position);
        }
        /// <summary>
        /// The given position is used instead of Position, so the window can be drawn somewhere
        /// else without moving it.
        /// </summary>
        public void Draw(SpriteBatch sb,Vector2 DrawPos)
        {
            if (!this.Visible)
            {
                return;
            }
            if (this.BgSprite != null)
            {
                // The whole texture is drawn unscaled and unclipped, whatever Width and Height
                // hold.
                sb.Draw(this.BgSprite.SpriteTexture, DrawPos, this.TintColor);
            }
            else
            {
                // The 1x1 texture is stretched over the destination rectangle, for example 40x40
                // of gray, tinted by TintColor.
                sb.Draw(
                this.DefaultTexture,
                new Rectangle((int)DrawPos.X, (int)DrawPos.Y, this.Width, this.Height),
                this.TintColor);
            }
        }
        
    }
}
