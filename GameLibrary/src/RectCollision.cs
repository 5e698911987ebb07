using System.Linq;
using Microsoft.Xna.Framework;

namespace GameLibrary
{
    public static class RectCollision
    {
        /// <summary>
        /// Returns true when the two rotated rectangles overlap, and touching edges count as
        /// overlap. Each origin is relative to its rectangle's upper-left corner. Each rotation is
        /// in radians about that origin. A is never rotated; instead B is moved into A's frame,
        /// where A is axis aligned.
        /// </summary>
        public static bool Check(Rectangle theRectangleA, Vector2 theOriginA, float theRotationA, Rectangle theRectangleB, Vector2 theOriginB, float theRotationB)
        {
            Rect myRectA = new Rect(theRectangleA);
            Rect myRectB = new Rect(theRectangleB);

            // Add the position to the origin to create the correct origin
            theOriginA.X += myRectA.UpperLeft.X;
            theOriginA.Y += myRectA.UpperLeft.Y;
            theOriginB.X += myRectB.UpperLeft.X;
            theOriginB.Y += myRectB.UpperLeft.Y;

            // Rotate the second rectangle a certainly amount
            myRectB.Rotate(theOriginB, theRotationB);

            // Rotate the first rectangle the same amount, but in the opposite direction. This creates
            // an axis aligned rectangle for the first box to use
            myRectB.RotateInverse(theOriginA, theRotationA);

            // Set all points as relative to the origin of the first rectangle rather then
            // as relative to the origin of the screen. This simfilies the calculations
            myRectA.AddVector(-theOriginA);
            myRectB.AddVector(-theOriginA);

            // Quick check to see if the two rectangles
            if (myRectB.MinX() > myRectA.MaxX() ||
                 myRectB.MaxX() < myRectA.MinX() ||
                 myRectB.MinY() > myRectA.MaxY() ||
                 myRectB.MaxY() < myRectA.MinY())
            {
                // If we make it here, then the rectangles do not intersect
                return false;
            }
            else if (!CheckAxisCollision(myRectA, myRectB, myRectB.UpperLeft - myRectB.UpperRight) ||
                  !CheckAxisCollision(myRectA, myRectB, myRectB.UpperLeft - myRectB.LowerLeft))
            {
                // The bounding test above checks A's two axes, and these two calls check B's two
                // edge directions. Together these are the four possible separating axes of two
                // rectangles. Any one of them without overlap proves there is no collision.
                return false;
            }

            // None of the four axes separates the rectangles.
            return true;
        }

        /// <summary>
        /// This function checks the collision to see if the constructed Axis is perpendicular
        /// to two of the sides of the rectangles. If so, this method returns true, which means
        /// the rectanges may be intersecting, if not this must be a side of a rectangle and
        /// not the two rectangles may not intersect
        /// </summary>
        /// <param name="rectA">The origin rectangle box</param>
        /// <param name="rectB">THe rectangle box being checked for collision</param>
        /// <param name="aAxis">The perpendicular axis as a vector</param>
        /// <returns>True, if the axis is a diagonal of the origin rectangle</returns>
        private static bool CheckAxisCollision(Rect rectA, Rect rectB, Vector2 aAxis)
        {
            // This scalar is used to equate the vector to a point, which allows me to create
            // the constants a and b within the linear equasion y = ax + b, where a is calculated
            // by the dot product of the vector and the point of the specific rectangle
            // point being calculated
            int[] aScalars = new int[4];

            // Generates the scalars for the four corners of the second rectangle
            aScalars[0] = GenerateScalar(rectB.UpperLeft, aAxis);
            aScalars[1] = GenerateScalar(rectB.UpperRight, aAxis);
            aScalars[2] = GenerateScalar(rectB.LowerLeft, aAxis);
            aScalars[3] = GenerateScalar(rectB.LowerRight, aAxis);

            // The constant b of the linear equasion
            int[] bScalars = new int[4];

            // Generates the constants for the four corners of the first rectangle
            bScalars[0] = GenerateScalar(rectA.UpperLeft, aAxis);
            bScalars[1] = GenerateScalar(rectA.UpperRight, aAxis);
            bScalars[2] = GenerateScalar(rectA.LowerLeft, aAxis);
            bScalars[3] = GenerateScalar(rectA.LowerRight, aAxis);

            // Calculates the minimal and maximal intercept of both rectangles
            int minA = Util.Min(aScalars);
            // aScalars come from rectB and bScalars from rectA. So minA and maxA are B's interval,
            // and minB and maxB are A's.
            int maxA = Util.Max(aScalars);
            int minB = Util.Min(bScalars);
            int maxB = Util.Max(bScalars);

            //Check if the interval are the same, if they are
            //then the rectangles are intersecting
            if ((minB <= maxA && maxB >= maxA) || (minA <= maxB && maxA >= maxB))
            {
                // Together the two conditions hold exactly when the intervals overlap. This
                // includes intervals that share only an end point and one lying inside the other:
                // [0,10] and [2,5] pass on the second condition.
                return true;
            }

            // No interception. Therefore, no collision

            return false;
        }

        /// <summary>
        /// Generates the scalar by finding the intercept of the linear equasion y = ax+b
        /// </summary>
        /// <param name="theRectangleCorner">The points of a corner of the rectangle</param>
        /// <param name="theAxis">The perpendicular axis being checked</param>
        /// <returns>The constant b from the linear equasion. If both b's are the same, it is the same axis
        /// otherwise it is not</returns>
        private static int GenerateScalar(Vector2 theRectangleCorner, Vector2 theAxis)
        {
            // This creates the constant a from the linear equasion y = ax+b which is also the projection
            // of the corner onto the axis
            float constA = (Vector2.Dot(theRectangleCorner, theAxis)) / (Vector2.Dot(theAxis, theAxis));

            // This is the vector equivalent of the projection
            Vector2 projectedVectorScale = constA * theAxis;

            // This is the constant b from the linear equasion y = ax+b which is also the interception
            // of the y-axis from the corner
            int scale = (int)(Vector2.Dot(theAxis, projectedVectorScale));

            // The result reduces to Dot(corner, axis), truncated toward zero. For corner (3,4) and
            // axis (2,0): constA is 1.5, the projection is (3,0), and the result is 6. Both
            // rectangles use the same axis, so its length does not affect the comparison. A zero
            // axis, from a B with zero width or height, makes the division 0/0.
            return scale;
        }
    }
}
