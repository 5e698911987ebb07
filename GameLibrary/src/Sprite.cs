/*
 * Pairs a loaded texture with an ordered list of source rectangles, one per frame of a sprite
 * sheet. Frames can be appended one at a time. They can also be reserved first with CreateFrames
 * as empty rectangles and then filled in by index with UpdateFrame, or with AddFrameAt, which
 * grows the list as needed. The per-frame getters bounds-check the index and return 0 when it is
 * out of range, while GetFrameDims falls back to frame 0. Width and Height describe the whole
 * texture and read 0 until Load has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameLibrary
{
    /// <summary>
    /// A frame of the sprite is a subset of the texture;
    /// this is a list of Rectangles - holding the source rect for each frame 
    /// </summary>
    public class Sprite
    {
        /// <summary>
        /// The list position is the frame number, so the order frames are added decides their
        /// indices.
        /// </summary>
        private List<Rectangle> FrameDimensions = new List<Rectangle>();
        public Texture2D SpriteTexture;

        /// <summary>
        /// This is the size of the whole sheet, not of a single frame.
        /// </summary>
        public int Width
        {
            get {
                return SpriteTexture == null ? 0 : SpriteTexture.Width;
            }
        }

        public int Height
        {
            get {
                return SpriteTexture == null ? 0 : SpriteTexture.Height;
            }
        }

        public void Load(ContentManager Content,string ResourceName) {
            SpriteTexture = Content.Load<Texture2D>(ResourceName);
        }

        public void ClearFrames() {
            FrameDimensions.Clear();
        }

        /// <summary>
        /// Create num frames. This is useful when you load one image as a spritesheet with X rows and Y cols --
        /// Create all the frames first, and then set the location of each frame
        /// </summary>
        public void CreateFrames(int nNumberOfFrames) {
            // Adds empty placeholder rectangles at the end; a count of zero or less adds none.
            for (int f = 0; f < nNumberOfFrames; f++) {
                this.AddFrame(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Only overwrites an existing slot and returns false for any other index, without growing
        /// the list.
        /// </summary>
        public bool UpdateFrame(int nIndex,int FrameX, int FrameY, int FrameWidth, int FrameHeight) {
            if (nIndex < 0 || nIndex>= FrameDimensions.Count) {
                return false;
            }
            Rectangle frame = Rectangle.Empty;
            frame.X = FrameX;
            frame.Y = FrameY;
            frame.Width = FrameWidth;
            frame.Height = FrameHeight;

            FrameDimensions[nIndex] = frame;

            return true;
        }
        
        public void AddFrameAt(int nIndex,int FrameX, int FrameY, int FrameWidth, int FrameHeight) {
            if (nIndex < 0) {
                return;
            }
            // For example, with 2 frames and an index of 4, three placeholders are added at 2, 3
            // and 4, and only slot 4 is filled. If the index already exists, this value is zero or
            // below and nothing is added.
            int nNewFrames = nIndex + 1 - FrameDimensions.Count;
            if (nIndex >= FrameDimensions.Count) {
                CreateFrames(nNewFrames);
            }
            // After the list has grown, the index is always in range, so the result of UpdateFrame
            // can be ignored.
            UpdateFrame(nIndex,FrameX, FrameY, FrameWidth, FrameHeight);
        }
        public void AddFrame(int FrameX, int FrameY, int FrameWidth, int FrameHeight)
        {
            Rectangle frame = Rectangle.Empty;
            frame.X = FrameX;
            frame.Y = FrameY;
            frame.Width = FrameWidth;
            frame.Height = FrameHeight;

            FrameDimensions.Add(frame);
        }

        /// <summary>
        /// An out-of-range index falls back to the first frame, or to an empty rectangle when the
        /// sprite has no frames.
        /// </summary>
        public Rectangle GetFrameDims(int nFrame) {
            if (nFrame < 0 || nFrame >= FrameDimensions.Count) {
                // On an empty list, ElementAtOrDefault returns the default Rectangle, with all
                // fields zero.
                return FrameDimensions.ElementAtOrDefault(0); // shouldn't be 0, but better default than crash
            }
            return FrameDimensions.ElementAt(nFrame);
        }
        /// <summary>
        /// Integer division rounds down; for example X 10 and width 25 give 10 + 12 = 22.
        /// </summary>
        public int GetFrameCenterX(int nFrame) {
            return this.GetFrameX(nFrame) + (this.GetFrameWidth(nFrame) / 2);
        }

        public int GetFrameCenterY(int nFrame) {
            return this.GetFrameY(nFrame) + (this.GetFrameHeight(nFrame) / 2);
        }

        /// <summary>
        /// X and Y are the same as Left and Top, so an out-of-range index also gives 0 here.
        /// </summary>
        public int GetFrameX(int nFrame) {
            return this.GetFrameLeft(nFrame);
        }
        public int GetFrameY(int nFrame) {
            return this.GetFrameTop(nFrame);
        }

        /// <summary>
        /// Unlike GetFrameDims, an out-of-range index gives 0 here rather than frame 0's value.
        /// </summary>
        public int GetFrameWidth(int nFrame) {
            if (nFrame < 0 || nFrame >= FrameDimensions.Count) {
                return 0;
            }
            return FrameDimensions.ElementAt(nFrame).Width;
        }
        public int GetFrameHeight(int nFrame) {
            if (nFrame < 0 || nFrame >= FrameDimensions.Count) {
                return 0;
            }
            return FrameDimensions.ElementAt(nFrame).Height;
        }
        public int GetFrameLeft(int nFrame) {
            if (nFrame < 0 || nFrame >= FrameDimensions.Count) {
                return 0;
            }
            return FrameDimensions.ElementAt(nFrame).Left;
        }
        /// <summary>
        /// Right is X + Width, for example 10 + 25 = 35; Bottom works the same way with Y + Height.
        /// </summary>
        public int GetFrameRight(int nFrame) {
            if (nFrame < 0 || nFrame >= FrameDimensions.Count) {
                return 0;
            }
            return FrameDimensions.ElementAt(nFrame).Right;
        }
        public int GetFrameTop(int nFrame) {
            if (nFrame < 0 || nFrame >= FrameDimensions.Count) {
                return 0;
            }
            return FrameDimensions.ElementAt(nFrame).Top;
        }
        public int GetFrameBottom(int nFrame) {
            if (nFrame < 0 || nFrame >= FrameDimensions.Count) {
                return 0;
            }
            return FrameDimensions.ElementAt(nFrame).Bottom;
        }
    }
}
