#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace GameLibrary
{
    /// <summary>
    /// Draws frame 0 of the optional sprite at the control position plus offset. When a sprite is
    /// present, the text is inset by 5 pixels in X and Y. font must be set whenever text is not
    /// null.
    /// </summary>
    internal class ButtonToolTip
    {
        public SpriteFont font;
        public string text;
        public Sprite sprite;
        public Vector2 PositionOffset = Vector2.Zero;
        public Color textColor = Color.Black;

        public ButtonToolTip(SpriteFont ToolTipFont, string ToolTipText, Sprite ToolTipSprite, Vector2 ToolTipOffset) { Create(ToolTipFont, ToolTipText, ToolTipSprite, ToolTipOffset); }
        private void Create(SpriteFont ToolTipFont, string ToolTipText, Sprite ToolTipSprite, Vector2 ToolTipOffset)
        {
            font = ToolTipFont;
            text = ToolTipText;
            sprite = ToolTipSprite;
            PositionOffset = ToolTipOffset;
        }

        public void Draw(SpriteBatch sb, Vector2 ControlPos)
        {
            Vector2 TextPos = ControlPos + PositionOffset;

            if(sprite != null)
            {
                sb.Draw(sprite.SpriteTexture, ControlPos + PositionOffset, sprite.GetFrameDims(0), Color.White);
                TextPos.X += 5;
                TextPos.Y += 5;
            }
            if(text != null)
            {
                sb.DrawString(font, text, TextPos, textColor);
            }        
        }
    }

    /// <summary>
    /// Released uses frame 0, either pressed state uses frame 1, and Hovered uses frame 2. So the
    /// sprite needs at least three frames; AutoSetSpriteFrames lays them out.
    /// </summary>
    public class Button : OwnerDrawnControl
    {
        /// <summary>
        /// The action that is triggered when the button gets a Left click from the mouse.
        /// </summary>
        public event Action OnButtonLeftClickEvent = null;
        /// <summary>
        /// The action that is triggered when the button gets a Right click from the mouse.
        /// </summary>
        public event Action OnButtonRightClickEvent = null;
        /// <summary>
        /// The action that is triggered when the button is released from a Left mouse click.
        /// </summary>
        public event Action OnButtonLeftReleaseEvent = null;
        /// <summary>
        /// The action that is triggered when the button is released from a Right mouse click.
        /// </summary>
        public event Action OnButtonRightReleaseEvent = null;

        /// <summary>
        /// Holds all of the information about the tool tip that will appear over this button
        /// </summary>
        private ButtonToolTip ToolTip;
        /// <summary>
        /// Keeps track of the state that this button is in. Released, Left Clicked, Right Clicked
        /// </summary>
        public ButtonStates State { get; set; }
        /// <summary>
        /// Keeps track of the frame that the sprite associated with this button is on.
        /// </summary>
        private int Frame { get; set; }
        /// <summary>
        /// The sprite associated with this button. has released, left clicked and hovered frames
        /// </summary>
        private Sprite ButtonSprite;

        /// <summary>
        /// SetSprite must be called before a visible button is drawn, because Draw reads
        /// ButtonSprite.
        /// </summary>
        public Button(Game theGame, int myId) : base(theGame, myId)
        { }
        public Button(Game theGame, int myId, Sprite newSprite) : base(theGame, myId)
        {
            SetSprite(newSprite);
        }

        public void SetToolTip(SpriteFont ToolTipFont, string ToolTipText, Sprite ToolTipSprite, Vector2 ToolTipOffset)
        {
            ToolTip = new ButtonToolTip(ToolTipFont, ToolTipText, ToolTipSprite, ToolTipOffset);
        }

        public bool SetToolTipOffset(Vector2 ToolTipOffset)
        {
            if (ToolTip == null)
                return false;

            ToolTip.PositionOffset = ToolTipOffset;
            return true;
        }

        public bool SetToolTipText(string newText)
        {
            if (ToolTip == null)
                return false;
            ToolTip.text = newText;
            return true;
        }
        public bool SetToolTipTextColor(Color col)
        {
            if (ToolTip == null)
                return false;

            ToolTip.textColor = col;
            return true;
        }

        /// <summary>
        /// The control size comes from frame 0 of the sprite. A null sprite throws here.
        /// </summary>
        public void SetSprite(Sprite newSprite)
        {
            ButtonSprite = newSprite;
            m_nWidth = ButtonSprite.GetFrameWidth(0);
            m_nHeight = ButtonSprite.GetFrameHeight(0);
        }

        /// <summary>
        /// Draws the button in it's current Released, Left clicked or Hovered state.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            if (Visible)
            {
                // Frame stays 0 until the first state change, so a new button draws its released
                // frame.
                spriteBatch.Draw(ButtonSprite.SpriteTexture, Position, ButtonSprite.GetFrameDims(Frame), Color.White);

                // The tooltip appears only while hovered, drawn after the button image at the
                // button position plus its offset.
                if (State == ButtonStates.Hovered)
                {
                    if (ToolTip != null)
                    {
                        ToolTip.Draw(spriteBatch, Position);
                    }
                }
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// This method changes the state of the button to Left clicked, Released, or Hovered
        /// </summary>
        /// <param name="newState">the state the button is to be changed to.</param>
        private void ChangeState(ButtonStates newState)
        {
            State = newState;

            switch (State)
            {
                case ButtonStates.Released:
                    Frame = 0;
                    break;
                case ButtonStates.LeftPressed:
                    Frame = 1;
                    break;
                case ButtonStates.RightPressed:
                    Frame = 1;
                    break;
                case ButtonStates.Hovered:
                    Frame = 2;
                    break;
            }
        }

        /// <summary>
        /// Checks to see if the mouse is currently hovering over the button.
        /// </summary>
        /// <param name="X">the current x coordinate of the mouse.</param>
        /// <param name="Y">the current Y coordinate of the mouse.</param>
        /// <returns></returns>
        public bool CheckHovered(int X, int Y)
        {
            // A hidden or disabled button ignores hover and keeps its state.
            if (!Visible || !Enabled)
                return false;
            if (IsControlAtThisPoint(X, Y))
            {
                // While the pointer stays on the button, a press is kept, so hover polling does
                // not cancel it.
                if (State == ButtonStates.LeftPressed || State == ButtonStates.RightPressed)
                {
                    return false;
                }
                this.ChangeState(ButtonStates.Hovered);
                return true;
            }
            else
            {
                // Leaving the button resets any state to Released, including a press. A later
                // release check then returns false and no release event fires.
                this.ChangeState(ButtonStates.Released);
                return false;
            }
        }

        /// <summary>
        /// Checks to see if the user Left clicked into this button. If they have,
        /// it changes the state to Left clicked, and raises OnButtonLeftClickEvent.
        /// </summary>
        /// <param name="X">Current X coordinate of the mouse.</param>
        /// <param name="Y">Current Y coordinate of the mouse.</param>
        /// <returns></returns>
        public bool CheckLeftClicked(int X, int Y)
        {
            if (this.CheckClicked(X, Y))
            {
                // With no left handlers subscribed, the click is reported but the state and frame
                // stay unchanged.
                if (this.OnButtonLeftClickEvent == null && this.OnButtonLeftReleaseEvent == null)
                {
                    return true;
                }
                else
                {
                    // The state changes before the handler runs, so the handler sees LeftPressed.
                    this.ChangeState(ButtonStates.LeftPressed);
                    
                    if (this.OnButtonLeftClickEvent != null)
                        this.OnButtonLeftClickEvent();

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks to see if the user Right clicked into this button. If they have,
        /// it changes the state to Right clicked, and raises OnButtonRightClickEvent.
        /// </summary>
        /// <param name="X">Current X coordinate of the mouse.</param>
        /// <param name="Y">Current Y coordinate of the mouse.</param>
        /// <returns></returns>
        public bool CheckRightClicked(int X, int Y)
        {
            if (this.CheckClicked(X, Y))
            {
                // With no right handlers subscribed, the click is reported but the state and frame
                // stay unchanged.
                if (this.OnButtonRightClickEvent == null && this.OnButtonRightReleaseEvent == null)
                {
                    return true;
                }
                else
                {
                    this.ChangeState(ButtonStates.RightPressed);
                    {
                        if (this.OnButtonRightClickEvent != null)
                            this.OnButtonRightClickEvent();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks to see if the user has released a Left mouse click
        /// </summary>
        /// <param name="X">Current X coordinate of the mouse.</param>
        /// <param name="Y">Current Y coordinate of the mouse.</param>
        /// <returns></returns>
        public bool CheckLeftReleased(int X, int Y)
        {
            // Only LeftPressed can be released here. CheckLeftClicked sets it only when a left
            // handler is subscribed.
            if (State != ButtonStates.LeftPressed)
                return false;

            if (this.CheckClicked(X, Y))
            {
                // The state returns to Released before the handler runs, so a handler may start a
                // new press. If CheckClicked fails, the state stays LeftPressed.
                this.ChangeState(ButtonStates.Released);

                if (this.OnButtonLeftReleaseEvent != null)
                    this.OnButtonLeftReleaseEvent();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks to see if the user has released a Right mouse click
        /// </summary>
        /// <param name="X">Current X coordinate of the mouse.</param>
        /// <param name="Y">Current Y coordinate of the mouse.</param>
        /// <returns></returns>
        public bool CheckRightReleased(int X, int Y)
        {
            // Only RightPressed can be released here. CheckRightClicked sets it only when a right
            // handler is subscribed.
            if (State != ButtonStates.RightPressed)
                return false;

            if (this.CheckClicked(X, Y))
            {
                this.ChangeState(ButtonStates.Released);

                if (this.OnButtonRightReleaseEvent != null)
                    this.OnButtonRightReleaseEvent();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Splits the button sprite into three frames of equal width laid out side by side:
        /// released, pressed and hovered, in that order.
        /// </summary>
        public void AutoSetSpriteFrames()
        {
            if (ButtonSprite == null)
                return;

            ButtonSprite.ClearFrames();

            int nHeight = this.ButtonSprite.Height;    //Each frame is as high as the sprite
            // This is integer division. A 100-pixel-wide sprite gives frames 33 wide at x 0, 33
            // and 66, and its last pixel column is never drawn.
            int nWidth = this.ButtonSprite.Width / 3;  //Each frame is a third of the sprite width

            ButtonSprite.AddFrame(0, 0, nWidth, nHeight);
            ButtonSprite.AddFrame(nWidth, 0, nWidth, nHeight);
            ButtonSprite.AddFrame(nWidth * 2, 0, nWidth, nHeight);

            // The control size follows one frame, not the whole sheet.
            this.m_nWidth = nWidth;
            this.m_nHeight = nHeight;
        }

        /// <summary>
        /// Hides all buttons in a list.
        /// </summary>
        /// <param name="subList">The list of buttons to be hidden.</param>
        public static void HideButtons(List<Button> subList)
        {
            foreach (Button btn in subList)
            {
                btn.Hide();
            }
        }

        /// <summary>
        /// Shows all buttons in a list.
        /// </summary>
        /// <param name="subList">The list of buttons to be shown.</param>
        public static void ShowButtons(List<Button> subList)
        {
            foreach (Button btn in subList)
            {
                btn.Show();
            }
        }
    }
}
