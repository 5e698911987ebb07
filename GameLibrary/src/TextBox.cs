/*
 * Keeps one line of text and a cursor index, and edits them from character and virtual-key input,
 * but only while HasFocus is set. Focus comes from Show or a click and is dropped by Hide. The
 * constructor sizes the box to its background texture and attaches KeyGrabber to the game window.
 * Draw places the cursor image after the measured width of the text that comes before the cursor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary
{
    /// <summary>
    /// A one-line text box fed by KeyGrabber. It edits only while it has focus; Enter is passed on
    /// to the game through PostKeyPressToGameEvent.
    /// </summary>
    public class TextBox : OwnerDrawnControl
    {
        /// <summary>
        /// The event is static, so a single subscriber receives Enter from every TextBox; the
        /// sender argument tells the boxes apart.
        /// </summary>
        public static event Action<TextBox, char> PostKeyPressToGameEvent;

        public bool HasFocus;
        private string m_Text = "";
        /// <summary>
        /// The insertion point ranges from 0 to m_Text.Length; every edit keeps it in that range,
        /// which the Substring call in Draw relies on.
        /// </summary>
        private int m_nCursor;
        private SpriteFont m_Font;
        private Texture2D m_Background;
        private Texture2D m_Cursor;
        private Vector2 m_TextOffset = Vector2.Zero;

        public TextBox(Game theGame, int myId, SpriteFont font, Texture2D background, Texture2D cursor) : base(theGame, myId)
        {
            m_Font = font;
            m_Background = background;
            m_Cursor = cursor;
            m_nWidth = background.Width;
            m_nHeight = background.Height;
            // Attach ignores a window it already listens to, so several boxes in one game do not
            // subscribe twice.
            KeyGrabber.Attach(theGame.Window);
        }

        public string Text
        {
            get { return m_Text; }
        }

        public void SetTextOffset(int X, int Y)
        {
            m_TextOffset.X = X;
            m_TextOffset.Y = Y;
        }

        public void Clear()
        {
            // The cursor is reset together with the text; otherwise Draw's Substring would run
            // past the end of the empty string.
            m_Text = "";
            m_nCursor = 0;
        }

        /// <summary>
        /// Showing the box gives it focus, hiding it drops focus.
        /// </summary>
        public override void Show()
        {
            HasFocus = true;
            base.Show();
        }

        public override void Hide()
        {
            HasFocus = false;
            base.Hide();
        }

        public override bool CheckClicked(int X, int Y)
        {
            if (!base.CheckClicked(X, Y))
                return false;
            // A click inside the box gives it focus, but nothing here takes focus away when a
            // click misses.
            HasFocus = true;
            return true;
        }

        /// <summary>
        /// Printable characters go in at the cursor and Backspace deletes the one before it; Enter
        /// is posted to the game. Other control characters are ignored.
        /// </summary>
        public void ProcessCharacterInput(char inboundCharacter)
        {
            if (!HasFocus)
                return;

            if (inboundCharacter == (char)ASCIIChars.Return)
            {
                if (PostKeyPressToGameEvent != null)
                    PostKeyPressToGameEvent(this, inboundCharacter);
            }
            else if (inboundCharacter == (char)ASCIIChars.Backspace)
            {
                if (m_nCursor > 0)
                {
                    // With "abcd" and the cursor at 3, Backspace removes the character at index 2
                    // ('c'), giving "abd" with the cursor at 2.
                    m_Text = m_Text.Remove(m_nCursor - 1, 1);
                    m_nCursor--;
                }
            }
            else if (!char.IsControl(inboundCharacter))
            {
                // With "abc" and the cursor at 2, typing x gives "abxc" and moves the cursor to 3.
                m_Text = m_Text.Insert(m_nCursor, inboundCharacter.ToString());
                m_nCursor++;
            }
        }

        /// <summary>
        /// Left and Right move the cursor, Delete removes the character after it.
        /// </summary>
        public void ProcessVKInput(int VK_Code)
        {
            if (!HasFocus)
                return;

            switch ((VK_Codes)VK_Code)
            {
                case VK_Codes.VK_LEFT:
                    if (m_nCursor > 0)
                        m_nCursor--;
                    break;
                case VK_Codes.VK_RIGHT:
                    if (m_nCursor < m_Text.Length)
                        m_nCursor++;
                    break;
                case VK_Codes.VK_DELETE:
                    // The cursor stays where it is, because the following text shifts back into
                    // that position.
                    if (m_nCursor < m_Text.Length)
                        m_Text = m_Text.Remove(m_nCursor, 1);
                    break;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (Visible)
            {
                Vector2 TextPos = Position + m_TextOffset;
                spriteBatch.Draw(m_Background, Position, Color.White);
                spriteBatch.DrawString(m_Font, m_Text, TextPos, Color.White);
                if (HasFocus)
                {
                    // The cursor is drawn at the text offset plus the width of the text before it.
                    TextPos.X += m_Font.MeasureString(m_Text.Substring(0, m_nCursor)).X;
                    spriteBatch.Draw(m_Cursor, TextPos, Color.White);
                }
            }
            base.Draw(gameTime);
        }
    }
}
