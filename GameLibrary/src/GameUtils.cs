using System;
using Microsoft.Xna.Framework;

namespace GameLibrary
{
    /// <summary>
    /// Geometry helpers. Angles are in degrees, 0 points up (screen north) and they grow
    /// clockwise, the way the sprites are drawn.
    /// </summary>
    public static class GameUtils
    {
        public static Vector2 CalculateNewPosition(Vector2 From, float Angle, float Distance)
        {
            float fRadians = MathHelper.ToRadians(Angle);
            return new Vector2(From.X + (float)Math.Sin(fRadians) * Distance, From.Y - (float)Math.Cos(fRadians) * Distance);
        }

        /// <summary>
        /// The angle to look from one point to the other, between 0 and 360.
        /// </summary>
        public static float CalculateAngle(Vector2 From, Vector2 To)
        {
            float fAngle = MathHelper.ToDegrees((float)Math.Atan2(To.X - From.X, From.Y - To.Y));
            NormalizeAngle(ref fAngle);
            return fAngle;
        }

        public static float CalculateDistance(Vector2 From, Vector2 To)
        {
            return Vector2.Distance(From, To);
        }

        /// <summary>
        /// Brings any angle into 0 (included) to 360 (excluded), e.g. -90 gives 270.
        /// </summary>
        public static void NormalizeAngle(ref float Angle)
        {
            Angle %= 360f;
            if (Angle < 0)
                Angle += 360f;
            if (Angle >= 360f)
                Angle = 0;
        }

        /// <summary>
        /// The signed turn from the first angle to the second the shortest way: positive is
        /// clockwise. From 350 to 10 gives 20, from 10 to 350 gives -20.
        /// </summary>
        public static float CalculateAngleDiffInDegrees(float FromAngle, float ToAngle)
        {
            float fDiff = ToAngle - FromAngle;
            NormalizeAngle(ref fDiff);
            if (fDiff > 180f)
                fDiff -= 360f;
            return fDiff;
        }

        /// <summary>
        /// Turns the current angle toward the target by at most MaxStep degrees. The result is not
        /// normalized, so from 359 toward 1 with a step of 5 it gives 361: the caller can compare
        /// it with the current angle to tell the direction of the turn.
        /// </summary>
        public static float CalculateMoveAngleTowardsOtherAngle(float CurrentAngle, float TargetAngle, float MaxStep)
        {
            float fDiff = CalculateAngleDiffInDegrees(CurrentAngle, TargetAngle);
            if (Math.Abs(fDiff) <= MaxStep)
                return CurrentAngle + fDiff;
            return CurrentAngle + (fDiff > 0 ? MaxStep : -MaxStep);
        }

        public static Vector2 CalculateVelocity(float Angle, float Speed)
        {
            return CalculateNewPosition(Vector2.Zero, Angle, Speed);
        }

        /// <summary>
        /// Adds two velocities given as angle and speed, and returns the sum the same way.
        /// </summary>
        public static void CalculateVectorSum(float Angle1, float Speed1, float Angle2, float Speed2, ref float ResultAngle, ref float ResultSpeed)
        {
            Vector2 Sum = CalculateVelocity(Angle1, Speed1) + CalculateVelocity(Angle2, Speed2);
            ResultAngle = CalculateAngle(Vector2.Zero, Sum);
            ResultSpeed = Sum.Length();
        }

        /// <summary>
        /// True when any part of the Width by Height box at Position lies on the back buffer.
        /// </summary>
        public static bool IsVisibleOnScreen(Vector2 Position, int Width, int Height, GraphicsDeviceManager graphics)
        {
            return Position.X + Width >= 0 && Position.X <= graphics.PreferredBackBufferWidth
                && Position.Y + Height >= 0 && Position.Y <= graphics.PreferredBackBufferHeight;
        }

        /// <summary>
        /// World position to screen position, for a view centred on ViewX, ViewY.
        /// </summary>
        public static Vector2 GetDrawPosition(float X, float Y, int ViewX, int ViewY, Vector2 CenterPos)
        {
            return new Vector2(X + CenterPos.X - ViewX, Y + CenterPos.Y - ViewY);
        }

        /// <summary>
        /// True when the step from the old to the new point takes it further from the other point.
        /// </summary>
        public static bool IsMovingAwayFrom(float OldX, float OldY, float NewX, float NewY, float OtherX, float OtherY)
        {
            Vector2 Other = new Vector2(OtherX, OtherY);
            return Vector2.Distance(new Vector2(NewX, NewY), Other) > Vector2.Distance(new Vector2(OldX, OldY), Other);
        }

        /// <summary>
        /// Bounces two masses off each other along the line between their centres. Restitution 1
        /// keeps all the energy, 0 makes them move on together; the sideways parts stay as they are.
        /// </summary>
        public static void CalculateCollisionVelocities(float Mass1, float Mass2, float Restitution,
            float X1, float Y1, float X2, float Y2,
            ref float V1X, ref float V1Y, ref float V2X, ref float V2Y)
        {
            Vector2 Normal = new Vector2(X2 - X1, Y2 - Y1);
            if (Normal == Vector2.Zero || Mass1 + Mass2 <= 0)
                return;
            Normal.Normalize();

            float fV1 = V1X * Normal.X + V1Y * Normal.Y;
            float fV2 = V2X * Normal.X + V2Y * Normal.Y;
            float fMomentum = Mass1 * fV1 + Mass2 * fV2;
            float fNewV1 = (fMomentum + Mass2 * Restitution * (fV2 - fV1)) / (Mass1 + Mass2);
            float fNewV2 = (fMomentum + Mass1 * Restitution * (fV1 - fV2)) / (Mass1 + Mass2);

            V1X += (fNewV1 - fV1) * Normal.X;
            V1Y += (fNewV1 - fV1) * Normal.Y;
            V2X += (fNewV2 - fV2) * Normal.X;
            V2Y += (fNewV2 - fV2) * Normal.Y;
        }
    }
}
