/*
 * Static helpers for 2D rotation about a point and for the smallest and largest values in int and
 * float arrays.
 */
using System;
using Microsoft.Xna.Framework;

namespace GameLibrary
{
    public class Util
    {
        /// <summary>
        /// The matrices apply left to right: move origin to zero, rotate by angle radians about Z,
        /// move back. For example, rotating (2, 1) about (1, 1) by π/2 gives (1, 2).
        /// </summary>
        public static Vector2 RotateVector(Vector2 vector, Vector2 origin, float angle)
        {
            return Vector2.Transform(vector, Matrix.CreateTranslation(-origin.X, -origin.Y, 0f) * Matrix.CreateRotationZ(angle) * Matrix.CreateTranslation(origin.X, origin.Y, 0f));
        }

        /// <summary>
        /// Inverting the same matrix turns by -angle about origin, undoing RotateVector: (1, 2)
        /// about (1, 1) by π/2 returns to (2, 1).
        /// </summary>
        public static Vector2 RotateVectorInverse(Vector2 vector, Vector2 origin, float angle)
        {
            return Vector2.Transform(vector, Matrix.Invert(Matrix.CreateTranslation(-origin.X, -origin.Y, 0f) * Matrix.CreateRotationZ(angle) * Matrix.CreateTranslation(origin.X, origin.Y, 0f)));
        }

        /// <summary>
        /// An empty array returns float.MaxValue unchanged, and NaN entries never compare lower, so
        /// they are skipped.
        /// </summary>
        public static float Min(float[] array)
        {
            float lowest = float.MaxValue;
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] < lowest)
                {
                    lowest = array[i];
                }
            }

            return lowest;
        }

        public static float Max(float[] array)
        {
            float highest = float.MinValue;
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] > highest)
                {
                    highest = array[i];
                }
            }

            return highest;
        }

        public static int Min(int[] array)
        {
            int lowest = Int32.MaxValue;
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] < lowest)
                {
                    lowest = array[i];
                }
            }
            return lowest;
        }

        public static int Max(int[] array)
        {
            int highest = Int32.MinValue;
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] > highest)
                {
                    highest = array[i];
                }
            }
            return highest;
        }
    }
}
