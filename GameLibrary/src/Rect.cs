/*
 * Holds a rectangle as four corner points that move independently, so it can be rotated about an
 * origin, shifted and then measured. Rotate and RotateInverse pass every corner through Util's
 * rotation with the same origin and angle, AddVector shifts all four corners, and MinX through
 * MaxY give the axis-aligned bounds of wherever the corners have ended up.
 */
using Microsoft.Xna.Framework;

namespace GameLibrary
{
    /// <summary>
    /// The four corners of a rectangle, which can be rotated and moved as points for
    /// RectCollision.
    /// </summary>
    public class Rect
    {
        public Vector2 UpperLeft;
        public Vector2 UpperRight;
        public Vector2 LowerLeft;
        public Vector2 LowerRight;

        /// <summary>
        /// Rectangle's Right and Bottom are X plus Width and Y plus Height, so (0, 0, 10, 5) gives
        /// the corners (0,0), (10,0), (0,5) and (10,5).
        /// </summary>
        public Rect(Rectangle theRectangle)
        {
            UpperLeft = new Vector2(theRectangle.Left, theRectangle.Top);
            UpperRight = new Vector2(theRectangle.Right, theRectangle.Top);
            LowerLeft = new Vector2(theRectangle.Left, theRectangle.Bottom);
            LowerRight = new Vector2(theRectangle.Right, theRectangle.Bottom);
        }

        public void Rotate(Vector2 theOrigin, float theRotation)
        {
            UpperLeft = Util.RotateVector(UpperLeft, theOrigin, theRotation);
            UpperRight = Util.RotateVector(UpperRight, theOrigin, theRotation);
            LowerLeft = Util.RotateVector(LowerLeft, theOrigin, theRotation);
            LowerRight = Util.RotateVector(LowerRight, theOrigin, theRotation);
        }

        public void RotateInverse(Vector2 theOrigin, float theRotation)
        {
            UpperLeft = Util.RotateVectorInverse(UpperLeft, theOrigin, theRotation);
            UpperRight = Util.RotateVectorInverse(UpperRight, theOrigin, theRotation);
            LowerLeft = Util.RotateVectorInverse(LowerLeft, theOrigin, theRotation);
            LowerRight = Util.RotateVectorInverse(LowerRight, theOrigin, theRotation);
        }

        public void AddVector(Vector2 theVector)
        {
            UpperLeft += theVector;
            UpperRight += theVector;
            LowerLeft += theVector;
            LowerRight += theVector;
        }

        /// <summary>
        /// After a rotation the smallest or largest coordinate can sit on any corner, so all four
        /// corners are compared instead of reading UpperLeft or LowerRight.
        /// </summary>
        public float MinX() { return Util.Min(new float[] { UpperLeft.X, UpperRight.X, LowerLeft.X, LowerRight.X }); }
        public float MaxX() { return Util.Max(new float[] { UpperLeft.X, UpperRight.X, LowerLeft.X, LowerRight.X }); }
        public float MinY() { return Util.Min(new float[] { UpperLeft.Y, UpperRight.Y, LowerLeft.Y, LowerRight.Y }); }
        public float MaxY() { return Util.Max(new float[] { UpperLeft.Y, UpperRight.Y, LowerLeft.Y, LowerRight.Y }); }
    }
}
