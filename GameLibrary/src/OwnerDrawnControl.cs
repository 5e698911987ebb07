using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary
{
    /// <summary>
    /// Base of the library's controls. It adds itself to the game's components and draws with the
    /// SpriteBatch the game registers in Game.Services, inside the game's own Begin and End.
    /// </summary>
    public class OwnerDrawnControl : DrawableGameComponent
    {
        public int Id;
        public int m_nWidth;
        public int m_nHeight;
        protected SpriteBatch spriteBatch;
        private Vector2 m_Position = Vector2.Zero;

        public OwnerDrawnControl(Game theGame, int myId) : base(theGame)
        {
            Id = myId;
            spriteBatch = (SpriteBatch)theGame.Services.GetService(typeof(SpriteBatch));
            theGame.Components.Add(this);
        }

        public Vector2 Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }

        public void SetPosition(int X, int Y)
        {
            m_Position.X = X;
            m_Position.Y = Y;
        }

        public bool IsControlAtThisPoint(int X, int Y)
        {
            return X >= m_Position.X && X < m_Position.X + m_nWidth
                && Y >= m_Position.Y && Y < m_Position.Y + m_nHeight;
        }

        /// <summary>
        /// Only a visible, enabled control under the point counts as clicked.
        /// </summary>
        public virtual bool CheckClicked(int X, int Y)
        {
            return Visible && Enabled && IsControlAtThisPoint(X, Y);
        }

        public virtual void Show()
        {
            Visible = true;
        }

        public virtual void Hide()
        {
            Visible = false;
        }
    }
}
