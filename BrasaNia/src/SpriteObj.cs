/*
 * Holds the state of one unit on the map and draws it each frame with the XNA SpriteBatch. That
 * state covers position, size, bounding sphere, health, rotation, velocity, turrets, extra
 * component offsets and smoke and dust particle engines. Drawing turns the world position into a
 * screen position with GetDrawPosition and skips objects that are off screen. It then reddens the
 * colour by lost health and picks a per-ObjType layout of frames from one shared sprite sheet,
 * before drawing turrets and particles. Turret and component offsets are kept in the hull's
 * unrotated frame, and FindTranslatedPosition rotates them about RotationOrigin by RotationAngle.
 * The constructor sets type stats first and calls SetSize last, because SetSize derives the sphere
 * radius, the default rotation origin and the default turret placement from the size.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GameLibrary;

// this represents a unit on the map; it can be a vehicle, artillery, a monster, or a barrier
namespace BrasaNia
{
    /// <summary>
    /// Compared through IComparable, but CompareTo reports every pair of SpriteObj instances as
    /// equal, so sorting gives them no order.
    /// </summary>
    public class SpriteObj : IComparable
    {
        /// <summary>
        /// The sprite sheet every frame of this object is cut from; hull, tracks, turrets and fans
        /// all index into this one texture through GameSpriteFrames values.
        /// </summary>
        public Sprite thisSprite;
        public int ID;
        /// <summary>
        /// Passed as the scale to every rotated hull, component and turret draw; the default branch
        /// of Draw ignores it. Boulders pick a random value in the constructor and scale their
        /// size, mass and health by it.
        /// </summary>
        public float ScaleFactor = 1;

        public ObjTypes ObjType;

        /// <summary>
        /// Index 0 is what MainGun returns. ChangeTurret removes the old turret and appends the new
        /// one, so replacing the first gun changes which turret is at index 0.
        /// </summary>
        public List<Turret> Guns = new System.Collections.Generic.List<Turret>();

        /// <summary>
        /// Drawn after the hull and turrets, together with DustParticleEngine, and only when set
        /// and generating (GenerationInterval above zero).
        /// </summary>
        public ParticleEngine SmokeParticleEngine;
        public float SmokeAmount;
        public ParticleEngine DustParticleEngine;

        public AI_Info AI;
        public CommandState CmdState = new CommandState();

        /// <summary>
        /// Offsets in the hull's unrotated frame; DrawComponents rotates each one about
        /// RotationOrigin and draws an animated fan frame there. Only the HoverTank draw path uses
        /// them.
        /// </summary>
        public List<Vector2> ComponentPositions = new List<Vector2>();

        private Player m_SelectedBy;
        private bool m_bPlayerControlled = true;

        private int m_nFaction;

        /// <summary>
        /// A value above zero marks the object as destroyed; see Destroyed.
        /// </summary>
        private int m_nDestroyedTime;

        /// <summary>
        /// Defaults to 2.0; the HoverTank constructor lowers it to 1.0.
        /// </summary>
        private float m_fRotationTurnSpeed = 2.0f;

        /// <summary>
        /// Backing field of Frame. Boulders set it directly to a random frame index from 0 to 62
        /// and draw that frame, while most other types draw a fixed frame.
        /// </summary>
        private int m_nFrame;

        /// <summary>
        /// The pivot inside the frame that rotation happens around. SetSize replaces it with half
        /// the size while both coordinates are still zero, so a type that needs a different pivot,
        /// such as Artillery, must set it before SetSize runs.
        /// </summary>
        protected Vector2 m_RotationOrigin = Vector2.Zero;

        /// <summary>
        /// Fan animation counter: IncreaseConstantMotionState adds ConstantMotionStateChangeSpeed
        /// to it and wraps it, and its integer part picks the fan frame in
        /// GetFrameForConstantMotionState.
        /// </summary>
        public float ConstantMotionState;
        public float MaxConstantMotionState;
        public float ConstantMotionStateChangeSpeed;

        /// <summary>
        /// Health divided by MaxHealth drives the red tint in FindColorForHealth, so both must use
        /// the same scale.
        /// </summary>
        public int MaxHealth = 100;
        public int Health = 100;

        /// <summary>
        /// Kept in degrees and wrapped by NormalizeAngle in the RotationAngle setter; the draw code
        /// converts it to radians for SpriteBatch.
        /// </summary>
        private float m_fRotationAngle;

        /// <summary>
        /// The setters below couple these values: setting AccelerationRate also overwrites the
        /// reverse rate, and setting MaxSpeed sets the reverse bound to three quarters of it.
        /// </summary>
        private float m_fAccelerationRate;
        private float m_fBrakeRate;
        private float m_fAccelerationRateReverse;
        private float m_fSpeedBound;
        private float m_fSpeedBoundReverse;

        public int Mass;                        // the lower the mass you have, the more speed affects your rotation  
        public float Traction = 1.0f;
        public bool Sliding;
        public float SlideSpeed = 3.0f;

        /// <summary>
        /// SpriteBatch.Draw places the origin pixel of the frame at the given position. Adding the
        /// origin back in first lets the frame's top-left corner land where the unrotated sprite
        /// would be, while the sprite still turns around its origin.
        /// </summary>
        private void AdjustDrawPositionForRotationOrigin(ref Vector2 DrawPosition, Vector2 RotationOrigin)
        {
            DrawPosition.X += RotationOrigin.X;
            DrawPosition.Y += RotationOrigin.Y;
        }

        // returns the slightly different translated positions need to draw the turret (after the hull changes its angle)
        public Vector2 FindTranslatedPosition(Vector2 CenterPosition)
        {
            // Rotates a hull-local point about RotationOrigin by RotationAngle using polar form:
            // distance and angle from the origin, angle plus hull rotation, then back to a point.
            // With origin (32,32), point (32,0) and RotationAngle 90, the result is still 32 away
            // from the origin, turned 90 degrees. The result stays hull-local, so callers add it
            // to a draw or world position.
            Vector2 TranslatedPosition = CenterPosition;

            #region Affine transformation
            float fOldDistance = GameUtils.CalculateDistance(RotationOrigin, TranslatedPosition);
            float fOldAngle = GameUtils.CalculateAngle(RotationOrigin, TranslatedPosition);
            GameUtils.NormalizeAngle(ref fOldAngle);
            fOldAngle += RotationAngle;
            TranslatedPosition = GameUtils.CalculateNewPosition(RotationOrigin, fOldAngle, fOldDistance);
            #endregion

            return TranslatedPosition;
        }

        /// <summary>
        /// Skips engines that are null or not generating. Instead of the object's position it
        /// passes the same screen shift GetDrawPosition applies, centerPos minus the player's
        /// viewing position.
        /// </summary>
        private void DrawParticleEngine(Game1 game, ParticleEngine Engine)
        {
            if (Engine != null && Engine.GenerationInterval > 0.0)
            {
                Vector2 NewPosition = Vector2.Zero;
                NewPosition.X = game.centerPos.X;
                NewPosition.Y = game.centerPos.Y;
                NewPosition.X -= game.thisPlayer.ViewingX;
                NewPosition.Y -= game.thisPlayer.ViewingY;
                Engine.Draw(game.spriteBatch, NewPosition);
            }
        }

        /// <summary>
        /// Takes green and blue away in proportion to lost health, which pushes the colour toward
        /// red. At 50 of 100 health the ratio is 0.5, so 100 is taken from each. A white
        /// 255,255,255 becomes 255,155,155. At 99 percent or more the colour is left alone.
        /// </summary>
        private void FindColorForHealth(ref Color drawColor)
        {
            float HealthPercent = (float)Health / (float)MaxHealth;
            if (HealthPercent < 0.99)
            {
                drawColor.G -= (byte)((1.0 - HealthPercent) * 200.0);
                drawColor.B -= (byte)((1.0 - HealthPercent) * 200.0);
            }
        }

        /// <summary>
        /// For each component offset, draws the current fan frame centred on DrawPosition plus the
        /// rotated offset, turning with the hull. Subtracting and re-adding Origin leaves
        /// NewPosition at OriginPosition, so only the translated offset moves it. With
        /// RotationAngle 0, the component at (14,14) is drawn with its centre at OriginPosition
        /// plus (14,14).
        /// </summary>
        private void DrawComponents(Game1 game, Vector2 OriginPosition, Color drawColor, float ScaleFactor, float RotationAngleInRadians)
        {
            Vector2 Origin;
            Vector2 NewPosition;
            int Frame = GetFrameForConstantMotionState();
            NewPosition = OriginPosition;

            for (int i = 0; i < ComponentPositions.Count; ++i)
            {
                Origin = Vector2.Zero;
                Origin.X = thisSprite.GetFrameWidth(Frame) / 2;
                Origin.Y = thisSprite.GetFrameHeight(Frame) / 2;
                NewPosition = OriginPosition;
                NewPosition -= Origin;
                AdjustDrawPositionForRotationOrigin(ref NewPosition, Origin);

                // The offset is rotated about the hull's RotationOrigin, so the fans stay on the
                // hull's corners as it turns.
                Vector2 TranslatedPosition = FindTranslatedPosition(ComponentPositions[i]);
                NewPosition.X += TranslatedPosition.X;
                NewPosition.Y += TranslatedPosition.Y;

                game.spriteBatch.Draw(thisSprite.SpriteTexture, NewPosition,
                    thisSprite.GetFrameDims(GetFrameForConstantMotionState()), drawColor, RotationAngleInRadians,
                    Origin, ScaleFactor, SpriteEffects.None, 0);

            }
        }

        /// <summary>
        /// Draws each turret so that its own RotationOrigin pixel sits at the host draw position
        /// plus its mounting offset, and rotates it by the turret's own Angle rather than the
        /// hull's. Adding and then subtracting the turret's RotationOrigin cancels out, which
        /// leaves just the offset.
        /// </summary>
        private void DrawTurrets(Game1 game, Vector2 OriginPosition, Color drawColor, float ScaleFactor)
        {
            Vector2 Origin;
            Vector2 NewPosition;
            float RotationAngleInRadians;

            if (Guns == null || Guns.Count == 0) return;

            foreach (Turret theGun in Guns)
            {
                // A particle gun's munition particles are drawn before the turret sprite in the
                // same loop pass.
                if (theGun.IsParticleGun)
                    DrawParticleEngine(game, theGun.MunitionParticleEngine);

                NewPosition = OriginPosition;

                AdjustDrawPositionForRotationOrigin(ref NewPosition, theGun.RotationOrigin);

                // An offset equal to the hull's RotationOrigin is the fixed point of the hull
                // rotation, so PlaceTurret marks it as centred and the rotation step is skipped.
                // Every other offset is rotated with the hull.
                if (!theGun.CenteredOnHost)
                {
                    Vector2 TranslatedPosition = FindTranslatedPosition(theGun.CenterPositionOnHost);
                    NewPosition.X += TranslatedPosition.X;
                    NewPosition.Y += TranslatedPosition.Y;
                }
                else
                {
                    NewPosition.X += theGun.CenterPositionOnHost.X;
                    NewPosition.Y += theGun.CenterPositionOnHost.Y;
                }

                NewPosition.X -= theGun.RotationOrigin.X;
                NewPosition.Y -= theGun.RotationOrigin.Y;

                GameSpriteFrames Frame = theGun.GetTurretFrame();
                RotationAngleInRadians = MathHelper.ToRadians(theGun.Angle);

                game.spriteBatch.Draw(thisSprite.SpriteTexture, NewPosition,
                    thisSprite.GetFrameDims((int)Frame), drawColor, RotationAngleInRadians,
                    theGun.RotationOrigin, ScaleFactor, SpriteEffects.None, 0);

            }
        }

        /// <summary>
        /// Steps in order: screen position, off-screen culling using SizeX and SizeY, health tint,
        /// a type-specific hull draw, turrets, then the smoke and dust particles. The default
        /// branch draws the Frame property and ignores nFrame.
        /// </summary>
        private void Draw(Game1 game, int nFrame)
        {
            Vector2 DrawPosition = GetDrawPosition((int)game.thisPlayer.ViewingX, (int)game.thisPlayer.ViewingY, game.centerPos);

            // The size used for culling is the one set by SetSize. Objects left at size zero, such
            // as munitions, are tested with a zero-sized box.
            if (!GameUtils.IsVisibleOnScreen(DrawPosition, SizeX, SizeY, game.graphics))
            {
                return;
            }

            Color drawColor = game.drawColor;

            FindColorForHealth(ref drawColor);

            switch (ObjType)
            {
                // A hull made of three pieces (body, left track, right track) sharing one rotation
                // angle. This case requires the object to be a Vehicle, since it reads track
                // offsets and track frames from it.
                case ObjTypes.BattleTank:
                    {
                        float RotationAngleInRadians = MathHelper.ToRadians(RotationAngle);

                        Vector2 TankTreadRotationOrigin = Vector2.Zero;
                        Vector2 HullNewPosition = DrawPosition;

                        TankTreadRotationOrigin.X = thisSprite.GetFrameWidth((int)GameSpriteFrames.TANK_BODY) / 2;
                        TankTreadRotationOrigin.Y = thisSprite.GetFrameHeight((int)GameSpriteFrames.TANK_BODY) / 2;

                        // Moves the hull right by the full turret frame width and down by half the
                        // height difference between the turret and body frames, before any piece
                        // is placed.
                        HullNewPosition.X += thisSprite.GetFrameWidth((int)GameSpriteFrames.TANK_TURRET_1);
                        HullNewPosition.Y += ((thisSprite.GetFrameHeight((int)GameSpriteFrames.TANK_TURRET_1) - thisSprite.GetFrameHeight((int)GameSpriteFrames.TANK_BODY)) / 2);


                        Vector2 TreadNewPosition3 = HullNewPosition;

                        AdjustDrawPositionForRotationOrigin(ref TreadNewPosition3, TankTreadRotationOrigin);

                        game.spriteBatch.Draw(thisSprite.SpriteTexture, TreadNewPosition3,
                            thisSprite.GetFrameDims((int)GameSpriteFrames.TANK_BODY), drawColor, RotationAngleInRadians, 
                            TankTreadRotationOrigin,
                            ScaleFactor, SpriteEffects.None, 0);

                        Vector2 TreadNewPosition1 = HullNewPosition;
                        Vector2 TreadNewPosition2 = HullNewPosition;

                        Vehicle vehicle = this as Vehicle;

                        TreadNewPosition1.X += vehicle.LTrackXOffset;
                        TreadNewPosition1.Y += vehicle.LTrackYOffset;

                        // The pivot X is the track width plus half the body width. With a 10-wide
                        // track and a 40-wide body that is 30, so the track turns around a point
                        // half a body width past its right edge. At zero rotation its top-left
                        // sits at the hull position plus the left-track offsets.
                        TankTreadRotationOrigin.X = thisSprite.GetFrameWidth(vehicle.GetFrameForLTrackState()) + thisSprite.GetFrameWidth((int)GameSpriteFrames.TANK_BODY) / 2;
                        TankTreadRotationOrigin.Y = thisSprite.GetFrameHeight(vehicle.GetFrameForLTrackState()) / 2;
                        AdjustDrawPositionForRotationOrigin(ref TreadNewPosition1, TankTreadRotationOrigin);

                        game.spriteBatch.Draw(thisSprite.SpriteTexture, TreadNewPosition1,
                            thisSprite.GetFrameDims(vehicle.GetFrameForLTrackState()), drawColor, RotationAngleInRadians, 
                            TankTreadRotationOrigin,
                            ScaleFactor, SpriteEffects.None, 0);

                        TreadNewPosition2.X += vehicle.RTrackXOffset;
                        TreadNewPosition2.Y += vehicle.RTrackYOffset;

                        // A negative pivot X puts the pivot to the left of the right track's
                        // frame, half a body width plus one pixel away. For a 40-wide body that is
                        // -21.
                        TankTreadRotationOrigin.X = (thisSprite.GetFrameWidth((int)GameSpriteFrames.TANK_BODY) / 2 + 1) * -1;
                        TankTreadRotationOrigin.Y = thisSprite.GetFrameHeight(vehicle.GetFrameForRTrackState()) / 2;
                        AdjustDrawPositionForRotationOrigin(ref TreadNewPosition2, TankTreadRotationOrigin);
                        game.spriteBatch.Draw(thisSprite.SpriteTexture, TreadNewPosition2,
                            thisSprite.GetFrameDims(vehicle.GetFrameForRTrackState()), drawColor, RotationAngleInRadians, 
                            TankTreadRotationOrigin,
                            ScaleFactor, SpriteEffects.None, 0);
                    
                    } break;
                // This case and the other single-frame vehicle cases take their frame from the
                // Vehicle's left-track state, which is how their animation is chosen; the object
                // must be a Vehicle.
                case ObjTypes.FatBottom:
                    {
                        float RotationAngleInRadians = MathHelper.ToRadians(RotationAngle);                        
                        Vector2 PositionToPass = DrawPosition;

                        AdjustDrawPositionForRotationOrigin(ref PositionToPass, RotationOrigin);   // this is needed to make sure he "spins" around the right point        
                        Vehicle vehicle = this as Vehicle;
                        game.spriteBatch.Draw(thisSprite.SpriteTexture, PositionToPass,
                            thisSprite.GetFrameDims(vehicle.GetFrameForLTrackState()), drawColor, RotationAngleInRadians, RotationOrigin,
                            ScaleFactor, SpriteEffects.None, 0);
                    } break;
                case ObjTypes.TurretPlatform:
                    {
                        float RotationAngleInRadians = MathHelper.ToRadians(RotationAngle);
                        Vector2 NewPosition = DrawPosition;

                        AdjustDrawPositionForRotationOrigin(ref NewPosition, RotationOrigin);

                        game.spriteBatch.Draw(thisSprite.SpriteTexture, NewPosition,
                            thisSprite.GetFrameDims((int)GameSpriteFrames.EVIL_TURRET_PLATFORM), drawColor, RotationAngleInRadians, 
                            RotationOrigin,
                            ScaleFactor, SpriteEffects.None, 0);

                    } break;
                case ObjTypes.BabyCrawler:
                    {
                        float RotationAngleInRadians = MathHelper.ToRadians(RotationAngle);
                        Vector2 NewPosition = DrawPosition;

                        AdjustDrawPositionForRotationOrigin(ref NewPosition, RotationOrigin);   // this is needed to make sure he "spins" around the right point

                        Vehicle vehicle = this as Vehicle;
                        game.spriteBatch.Draw(thisSprite.SpriteTexture, NewPosition,
                            thisSprite.GetFrameDims(vehicle.GetFrameForLTrackState()), drawColor, RotationAngleInRadians, RotationOrigin,
                            ScaleFactor, SpriteEffects.None, 0);
                    } break;
                case ObjTypes.ArmorPup:
                    {
                        float RotationAngleInRadians = MathHelper.ToRadians(RotationAngle);
                        Vector2 NewPosition = DrawPosition;

                        AdjustDrawPositionForRotationOrigin(ref NewPosition, RotationOrigin);   // this is needed to make sure he "spins" around the right point

                        Vehicle vehicle = this as Vehicle;
                        game.spriteBatch.Draw(thisSprite.SpriteTexture, NewPosition,
                            thisSprite.GetFrameDims(vehicle.GetFrameForLTrackState()), drawColor, RotationAngleInRadians, RotationOrigin,
                            ScaleFactor, SpriteEffects.None, 0);
                    } break;
                case ObjTypes.Artillery:
                    {
                        float RotationAngleInRadians = MathHelper.ToRadians(RotationAngle);
                        Vector2 NewPosition = DrawPosition;
                        AdjustDrawPositionForRotationOrigin(ref NewPosition, RotationOrigin); // this is needed to make sure he "spins" around the right point                        

                        game.spriteBatch.Draw(thisSprite.SpriteTexture, NewPosition,
                            thisSprite.GetFrameDims((int)GameSpriteFrames.EVIL_TURRET_ARTILLERY_1), drawColor, RotationAngleInRadians, RotationOrigin,
                            ScaleFactor, SpriteEffects.None, 0);
                    } break;
                case ObjTypes.Barrier:
                    {
                        // weird enough, even barriers should rotate (for force field traps, accurately reporting cannon fire damage, etc.)
                        float RotationAngleInRadians = MathHelper.ToRadians(RotationAngle);
                        Vector2 NewPosition = DrawPosition;
                        AdjustDrawPositionForRotationOrigin(ref NewPosition, RotationOrigin);
                        game.spriteBatch.Draw(thisSprite.SpriteTexture, NewPosition,
                            thisSprite.GetFrameDims((int)GameSpriteFrames.EVIL_BARRIER_1), drawColor, RotationAngleInRadians, RotationOrigin,
                            ScaleFactor, SpriteEffects.None, 0);
                    } break;
                // The frame is m_nFrame, which the constructor randomizes, so boulders differ in
                // look as well as in scale and angle.
                case ObjTypes.Boulder:
                    {
                        // weird enough, even boulders should rotate (if they're in a BigBoy's tread path, for example)
                        float RotationAngleInRadians = MathHelper.ToRadians(RotationAngle);
                        Vector2 NewPosition = DrawPosition;
                        AdjustDrawPositionForRotationOrigin(ref NewPosition, RotationOrigin);
                        game.spriteBatch.Draw(thisSprite.SpriteTexture, NewPosition,
                            thisSprite.GetFrameDims(m_nFrame), drawColor, RotationAngleInRadians, RotationOrigin,
                            ScaleFactor, SpriteEffects.None, 0);
                    } break;
                case ObjTypes.Fence:
                    {
                        // weird enough, even fences should rotate (if in a BigBoy's tread path, for example)
                        float RotationAngleInRadians = MathHelper.ToRadians(RotationAngle);
                        Vector2 NewPosition = DrawPosition;
                        AdjustDrawPositionForRotationOrigin(ref NewPosition, RotationOrigin);
                        game.spriteBatch.Draw(thisSprite.SpriteTexture, NewPosition,
                            thisSprite.GetFrameDims((int)GameSpriteFrames.FENCE_1), drawColor, RotationAngleInRadians, RotationOrigin,
                            ScaleFactor, SpriteEffects.None, 0);
                    } break;
                case ObjTypes.XBeam:
                    {
                        // weird enough, even x-beams should rotate (if in a BigBoy's tread path, for example)
                        float RotationAngleInRadians = MathHelper.ToRadians(RotationAngle);
                        Vector2 NewPosition = DrawPosition;
                        AdjustDrawPositionForRotationOrigin(ref NewPosition, RotationOrigin);
                        game.spriteBatch.Draw(thisSprite.SpriteTexture, NewPosition,
                            thisSprite.GetFrameDims((int)GameSpriteFrames.XBEAM_1), drawColor, RotationAngleInRadians, RotationOrigin,
                            ScaleFactor, SpriteEffects.None, 0);
                    } break;
                case ObjTypes.Jeep:
                    {
                        float RotationAngleInRadians = MathHelper.ToRadians(RotationAngle);
                        Vector2 NewPosition = DrawPosition;
                        AdjustDrawPositionForRotationOrigin(ref NewPosition, RotationOrigin);   // this is needed to make sure he "spins" around the right point
                        Vehicle vehicle = this as Vehicle;
                        game.spriteBatch.Draw(thisSprite.SpriteTexture, NewPosition,
                            thisSprite.GetFrameDims(vehicle.GetFrameForLTrackState()), drawColor, RotationAngleInRadians, RotationOrigin,
                            ScaleFactor, SpriteEffects.None, 0);
                    } break;
                // The fans are drawn after the hull and are given the unadjusted DrawPosition;
                // DrawComponents rotates their offsets itself.
                case ObjTypes.HoverTank:
                    {
                        float RotationAngleInRadians = MathHelper.ToRadians(RotationAngle);
                        Vector2 NewPosition = DrawPosition;
                        AdjustDrawPositionForRotationOrigin(ref NewPosition, RotationOrigin);   // this is needed to make sure he "spins" around the right point

                        game.spriteBatch.Draw(thisSprite.SpriteTexture, NewPosition,
                            thisSprite.GetFrameDims((int)GameSpriteFrames.HOVER_TANK), drawColor, RotationAngleInRadians, RotationOrigin,
                            ScaleFactor, SpriteEffects.None, 0);

                        DrawComponents(game, DrawPosition, drawColor, ScaleFactor, RotationAngleInRadians);

                    } break;
                // The same three-piece layout as BattleTank, using the BigBoy body frame and the
                // turret gun frame for the hull shift, with no one-pixel gap on the right track's
                // pivot. The object must be a Vehicle.
                case ObjTypes.BigBoy:
                    {
                        float RotationAngleInRadians = MathHelper.ToRadians(RotationAngle);

                        Vector2 TankTreadRotationOrigin = Vector2.Zero;
                        Vector2 HullNewPosition = DrawPosition;

                        TankTreadRotationOrigin.X = thisSprite.GetFrameWidth((int)GameSpriteFrames.EVIL_BIGBOY_BODY) / 2;
                        TankTreadRotationOrigin.Y = thisSprite.GetFrameHeight((int)GameSpriteFrames.EVIL_BIGBOY_BODY) / 2;

                        HullNewPosition.X += thisSprite.GetFrameWidth((int)GameSpriteFrames.EVIL_TURRET_GUN_1);
                        HullNewPosition.Y += ((thisSprite.GetFrameHeight((int)GameSpriteFrames.EVIL_TURRET_GUN_1) - thisSprite.GetFrameHeight((int)GameSpriteFrames.EVIL_BIGBOY_BODY)) / 2);


                        Vector2 TreadNewPosition3 = HullNewPosition;

                        AdjustDrawPositionForRotationOrigin(ref TreadNewPosition3, TankTreadRotationOrigin);

                        game.spriteBatch.Draw(thisSprite.SpriteTexture, TreadNewPosition3,
                            thisSprite.GetFrameDims((int)GameSpriteFrames.EVIL_BIGBOY_BODY), drawColor, RotationAngleInRadians, 
                            TankTreadRotationOrigin,
                            ScaleFactor, SpriteEffects.None, 0);

                        Vector2 TreadNewPosition1 = HullNewPosition;
                        Vector2 TreadNewPosition2 = HullNewPosition;

                        Vehicle vehicle = this as Vehicle;

                        TreadNewPosition1.X += vehicle.LTrackXOffset;
                        TreadNewPosition1.Y += vehicle.LTrackYOffset;

                        TankTreadRotationOrigin.X = thisSprite.GetFrameWidth(vehicle.GetFrameForLTrackState()) + thisSprite.GetFrameWidth((int)GameSpriteFrames.EVIL_BIGBOY_BODY) / 2;
                        TankTreadRotationOrigin.Y = thisSprite.GetFrameHeight(vehicle.GetFrameForLTrackState()) / 2;
                        AdjustDrawPositionForRotationOrigin(ref TreadNewPosition1, TankTreadRotationOrigin);

                        game.spriteBatch.Draw(thisSprite.SpriteTexture, TreadNewPosition1,
                            thisSprite.GetFrameDims(vehicle.GetFrameForLTrackState()), drawColor, RotationAngleInRadians, 
                            TankTreadRotationOrigin,
                            ScaleFactor, SpriteEffects.None, 0);

                        TreadNewPosition2.X += vehicle.RTrackXOffset;
                        TreadNewPosition2.Y += vehicle.RTrackYOffset;

                        TankTreadRotationOrigin.X = (thisSprite.GetFrameWidth((int)GameSpriteFrames.EVIL_BIGBOY_BODY) / 2) * -1;
                        TankTreadRotationOrigin.Y = thisSprite.GetFrameHeight(vehicle.GetFrameForRTrackState()) / 2;
                        AdjustDrawPositionForRotationOrigin(ref TreadNewPosition2, TankTreadRotationOrigin);
                        game.spriteBatch.Draw(thisSprite.SpriteTexture, TreadNewPosition2,
                            thisSprite.GetFrameDims(vehicle.GetFrameForRTrackState()), drawColor, RotationAngleInRadians, 
                            TankTreadRotationOrigin,
                            ScaleFactor, SpriteEffects.None, 0);
                    } break;
                case ObjTypes.Viper:
                    {
                        float RotationAngleInRadians = MathHelper.ToRadians(RotationAngle);
                        Vector2 NewPosition = DrawPosition;

                        AdjustDrawPositionForRotationOrigin(ref NewPosition, RotationOrigin); // this is needed to make sure he "spins" around the right point

                        Vehicle vehicle = this as Vehicle;
                        game.spriteBatch.Draw(thisSprite.SpriteTexture, NewPosition,
                            thisSprite.GetFrameDims(vehicle.GetFrameForLTrackState()), drawColor, RotationAngleInRadians, RotationOrigin,
                            ScaleFactor, SpriteEffects.None, 0);
                    } break;
                case ObjTypes.CommRover:
                    {
                        float RotationAngleInRadians = MathHelper.ToRadians(RotationAngle);
                        Vector2 NewPosition = DrawPosition;

                        AdjustDrawPositionForRotationOrigin(ref NewPosition, RotationOrigin); // this is needed to make sure he "spins" around the right point

                        Vehicle vehicle = this as Vehicle;
                        game.spriteBatch.Draw(thisSprite.SpriteTexture, NewPosition,
                            thisSprite.GetFrameDims(vehicle.GetFrameForLTrackState()), drawColor, RotationAngleInRadians, RotationOrigin,
                            ScaleFactor, SpriteEffects.None, 0);
                    } break;
                // Types without their own layout are drawn unrotated and unscaled at DrawPosition,
                // with the top-left as origin, using the Frame property.
                default:
                    {
                        game.spriteBatch.Draw(thisSprite.SpriteTexture, DrawPosition, thisSprite.GetFrameDims(Frame), drawColor);
                    } break;
            }

            // Turrets and then the particle engines are drawn after the hull in every case, culled
            // ones excepted.
            if (HasGuns)
                DrawTurrets(game, DrawPosition, drawColor, ScaleFactor);

            DrawParticleEngine(game, SmokeParticleEngine);
            DrawParticleEngine(game, DustParticleEngine);

        }

        /// <summary>
        /// Returns null rather than throwing when there are no guns.
        /// </summary>
        public Turret MainGun
        {
            get
            {
                if (Guns.Count > 0)
                    return Guns[0];
                else return null;
            }
        }

        /// <summary>
        /// Read-only from outside; only the constructor and SetSize write the backing field.
        /// </summary>
        public Vector2 RotationOrigin
        {
            get { return m_RotationOrigin; }
        }

        public bool PlayerControlled
        {
            get { return m_bPlayerControlled; }
            set { m_bPlayerControlled = value; }
        }

        public Player SelectedBy
        {
            get { return m_SelectedBy; }
            set
            {
                m_SelectedBy = value;
            }
        }

        public int Faction
        {
            get { return m_nFaction; }
            set
            {
                m_nFaction = value;
            }
        }

        /// <summary>
        /// A DestroyedTime of zero or below means the object is still alive.
        /// </summary>
        public bool Destroyed
        {
            get
            {
                return m_nDestroyedTime > 0;
            }
        }

        public int DestroyedTime
        {
            get
            {
                return m_nDestroyedTime;
            }
            set
            {
                m_nDestroyedTime = value;
            }
        }

        public int Frame
        {
            get
            {
                return m_nFrame;
            }
            set
            {
                m_nFrame = value;
            }
        }

        /// <summary>
        /// When no player has the object selected, turrets other than TheButcher turn by the same
        /// amount as the hull, so their aim relative to the hull holds. The change is the new raw
        /// value minus the stored, already wrapped angle. With a stored 350 and a new 370, every
        /// such turret gains 20, and the hull angle is then wrapped by NormalizeAngle. When a
        /// player has it selected, turret angles are left untouched.
        /// </summary>
        public float RotationAngle
        {
            get { return m_fRotationAngle; }
            set
            {
                if (SelectedBy == null && HasGuns)
                {
                    float DifferenceInAngle = value - m_fRotationAngle;
                    foreach (Turret aTurret in Guns)
                    {
                        if (aTurret.GunType != GunTypes.TheButcher) // the butcher should always aim where the mouse is pointing
                        {
                            aTurret.m_fAngle += DifferenceInAngle;
                            GameUtils.NormalizeAngle(ref aTurret.m_fAngle);
                        }
                    }
                }
                m_fRotationAngle = value;
                GameUtils.NormalizeAngle(ref m_fRotationAngle);

                SetOrientation();
            }
        }

        public float RotationTurnSpeed
        {
            get { return m_fRotationTurnSpeed; }
            set
            {
                m_fRotationTurnSpeed = value;
            }
        }

        /// <summary>
        /// Setting the forward rate also overwrites the reverse rate, so a different reverse rate
        /// must be set after this, as the HoverTank constructor does.
        /// </summary>
        public float AccelerationRate
        {
            get
            {
                return m_fAccelerationRate;
            }
            set
            {
                m_fAccelerationRate = value;
                m_fAccelerationRateReverse = value;
            }
        }

        public float BrakeRate
        {
            get { return m_fBrakeRate; }
            set { m_fBrakeRate = value; }
        }

        public float AccelerationRateReverse
        {
            get
            {
                return m_fAccelerationRateReverse;
            }
            set { m_fAccelerationRateReverse = value; }
        }

        public float MaxSpeed
        {
            get
            {
                return m_fSpeedBound;
            }
            // Setting MaxSpeed 3.0 also sets MaxSpeedReverse to 2.25. A separate reverse limit has
            // to be assigned afterwards.
            set
            {
                m_fSpeedBound = value;
                m_fSpeedBoundReverse = value * 0.75f;
            }
        }

        public float MaxSpeedReverse
        {
            get
            {
                return m_fSpeedBoundReverse;
            }
            set { m_fSpeedBoundReverse = value; }
        }

        public bool HasGuns
        {
            get
            {
                if (Guns == null) return false;
                if (Guns.Count == 0) return false;
                return true;
            }
        }

        public void SetOrientation()
        {
        }

        public void PlaceTurret(Turret theGun, Vector2 Position)
        {
            PlaceTurret(theGun, Position.X, Position.Y);
        }
        /// <summary>
        /// CenteredOnHost ends up true only when the offset exactly equals RotationOrigin, compared
        /// as floats. Draw code and GetTurretFiringPosition then skip rotating that offset.
        /// </summary>
        public void PlaceTurret(Turret theGun, float X, float Y)
        {
            theGun.CenterPositionOnHost.X = X;
            theGun.CenterPositionOnHost.Y = Y;
            theGun.CenteredOnHost = true;
            if (theGun.CenterPositionOnHost.X != RotationOrigin.X || theGun.CenterPositionOnHost.Y != RotationOrigin.Y)
            {
                theGun.CenteredOnHost = false;
            }

        }

        /// <summary>
        /// Finds where a shot leaves the turret in world space. It starts at Position, the object's
        /// top-left, adds the turret's mounting offset (rotated with the hull unless centred), then
        /// steps along the turret's Angle by its RotationOrigin.Y. A null turret leaves FiringPos
        /// at Position.
        /// </summary>
        public void GetTurretFiringPosition(ref Vector2 FiringPos, Turret theTurret)
        {
            FiringPos = Position;

            if (theTurret == null)
                return;

            if (!theTurret.CenteredOnHost)
            {
                Vector2 TranslatedPosition = FindTranslatedPosition(theTurret.CenterPositionOnHost);
                FiringPos.X += TranslatedPosition.X;
                FiringPos.Y += TranslatedPosition.Y;
            }
            else
            {
                FiringPos.X += theTurret.CenterPositionOnHost.X;
                FiringPos.Y += theTurret.CenterPositionOnHost.Y;
            }
            FiringPos = GameUtils.CalculateNewPosition(FiringPos, theTurret.Angle, theTurret.RotationOrigin.Y);
        }

        /// <summary>
        /// The new turret takes the old one's mounting offset, or RotationOrigin when Gun is null.
        /// When called from the constructor, RotationOrigin is usually still zero, so the turret is
        /// put at (0,0), and SetSize later moves turrets found at (0,0) to the final origin.
        /// </summary>
        public Turret ChangeTurret(Turret Gun, GameSpriteFrames TurretFrame)
        {
            Vector2 PrevPosition = RotationOrigin;
            if (Gun != null)
            {
                PrevPosition = Gun.CenterPositionOnHost;
                // The old turret is removed wherever it sits and the new one is appended at the
                // end, so the list order can change.
                Guns.Remove(Gun);
            }
            Gun = new Turret();
            Guns.Add(Gun);
            Gun.SetupTurret(thisSprite, TurretFrame);
            Gun.Host = this;
            PlaceTurret(Gun, PrevPosition);

            return Gun;
        }

        public Turret AddTurret(GameSpriteFrames TurretFrame)
        {
            return ChangeTurret(null, TurretFrame);
        }

        /// <summary>
        /// Removes from the last index down to 0, leaving Guns empty; HasGuns then reports false.
        /// </summary>
        public void DeleteAllTurrets()
        {
            int n = Guns.Count - 1;
            while (n >= 0)
            {
                Guns.RemoveAt(n);
                --n;
            }
        }

        /// <summary>
        /// Speed and angle mirror the Velocity vector. The Bounded methods recompute one from the
        /// other, so code that writes only one side must call UpdateVelocitySpeedAndAngle or
        /// UpdateVelocityVector.
        /// </summary>
        public float VelocitySpeed; // backwards plus forwards movement
        public float VelocityAngle; // left/right
        /// <summary>
        /// Positive means moving down; VelocityUp reports the same value with its sign flipped.
        /// </summary>
        public float VelocityDownUp; // up/down (for hover vehicles)

        public Vector2 Velocity = Vector2.Zero;

        public float VelocityDown
        {
            get { return VelocityDownUp; }
        }

        public float VelocityUp
        {
            get { return VelocityDownUp * -1; }
        }

        /// <summary>
        /// These report the frame held in Frame. Types drawn from track or fan frames render frames
        /// other than the one reported here.
        /// </summary>
        public int CurrentFrameWidth
        {
            get
            {
                return thisSprite.GetFrameWidth(Frame);
            }
        }

        public int CurrentFrameHeight
        {
            get
            {
                return thisSprite.GetFrameHeight(Frame);
            }
        }

        public int CurrentFrameX
        {
            get
            {
                return thisSprite.GetFrameX(Frame);
            }
        }

        public int CurrentFrameY
        {
            get
            {
                return thisSprite.GetFrameY(Frame);
            }
        }

        public int CurrentFrameLeft
        {
            get
            {
                return thisSprite.GetFrameLeft(Frame);
            }
        }

        public int CurrentFrameRight
        {
            get
            {
                return thisSprite.GetFrameRight(Frame);
            }
        }

        public int CurrentFrameTop
        {
            get
            {
                return thisSprite.GetFrameTop(Frame);
            }
        }

        public int CurrentFrameBottom
        {
            get
            {
                return thisSprite.GetFrameBottom(Frame);
            }
        }

        private Vector2 m_Position = Vector2.Zero;
        private Vector2 m_CenterPosition = Vector2.Zero;

        /// <summary>
        /// Centre is the top-left plus half the size, with integer halving; SizeX 65 gives an
        /// offset of 32. The radius is set only in SetSize.
        /// </summary>
        private void UpdateBoundingSphere()
        {
            Sphere.Center.X = Position.X + (SizeX / 2);
            Sphere.Center.Y = Position.Y + (SizeY / 2);
        }

        public void SetPosition(int X, int Y)
        {
            m_Position.X = X;
            m_Position.Y = Y;
            UpdateBoundingSphere();
        }

        public Vector2 Position
        {
            get { return m_Position; }
            set
            {
                m_Position = value;
                UpdateBoundingSphere();
            }
        }

        /// <summary>
        /// Updates only this axis of the sphere centre, the same way UpdateBoundingSphere does for
        /// both axes.
        /// </summary>
        public float X
        {
            get
            {
                return Position.X;
            }
            set
            {
                m_Position.X = value;
                Sphere.Center.X = Position.X + (SizeX / 2);
            }
        }

        public float Y
        {
            get
            {
                return Position.Y;
            }
            set
            {
                m_Position.Y = value;
                Sphere.Center.Y = Position.Y + (SizeY / 2);
            }
        }

        /// <summary>
        /// Rebuilds the cached field on every read from the current position and size, and returns
        /// a copy.
        /// </summary>
        public Vector2 CenterPosition
        {
            get
            {
                m_CenterPosition = m_Position;
                m_CenterPosition.X += (SizeX / 2);
                m_CenterPosition.Y += (SizeY / 2);
                return m_CenterPosition;
            }
        }

        public int SizeX;
        public int SizeY;
        public int SizeZ;

        public int DrawXOffset;
        public int DrawYOffset;

        public Sounds MovingSoundNum = Sounds.driving_1;
        public Sound MovingSound;
        public MovePatterns MovePattern;
        public bool GoToMovePosition;
        public Vector2 MovePosition = Vector2.Zero;
        public Vector2 AimPoint = Vector2.Zero;
        public SpriteObj Target;

        /// <summary>
        /// A struct field, which is why the setters can assign Sphere.Center.X in place.
        /// </summary>
        public BoundingSphere Sphere;

        // --------------------- constructors -----------------

        public SpriteObj(Sprite sprite, int nID) : this(ObjTypes.None, sprite, nID)
        {
            
        }

        /// <summary>
        /// Type-specific stats come first. BrakeRate is then defaulted, and SetSize runs last so
        /// that the size-derived origin, sphere radius and turret placement see the final values.
        /// Munition types set only a frame and keep size zero.
        /// </summary>
        public SpriteObj(ObjTypes NewObjType, Sprite sprite, int nID)
        {
            ObjType = NewObjType;

            thisSprite = sprite;
            ID = nID;

            int nFrameWidth = 0;
            int nFrameHeight = 0;

            switch (NewObjType)
            {
                // No explicit rotation origin is set here, so SetSize uses half the platform frame
                // size, and the turret added at (0,0) is moved there.
                case ObjTypes.TurretPlatform:
                    AddTurret(GameSpriteFrames.EVIL_TURRET_GUN_2);
                    Frame = (int)GameSpriteFrames.EVIL_TURRET_PLATFORM;
                    nFrameWidth = sprite.GetFrameWidth(Frame);
                    nFrameHeight = sprite.GetFrameHeight(Frame);
                    AccelerationRate = 0;
                    MaxSpeed = 0;
                    Mass = 2000;
                    MaxHealth = 1000;
                    Health = MaxHealth;                    
                    break;
                case ObjTypes.Artillery:
                    AddTurret(GameSpriteFrames.EVIL_TURRET_ARTILLERY_1);
                    Frame = (int)GameSpriteFrames.EVIL_TURRET_ARTILLERY_1;
                    nFrameWidth = sprite.GetFrameWidth(Frame);
                    nFrameHeight = sprite.GetFrameHeight(Frame);
                    // Set before SetSize so the nonzero origin is kept; the turret added above
                    // still sits at (0,0) and is moved to this origin by SetSize.
                    m_RotationOrigin.X = nFrameWidth / 2;
                    m_RotationOrigin.Y = nFrameHeight / 2 - 11;
                    AccelerationRate = 0;
                    MaxSpeed = 0;
                    MaxHealth = 500;
                    Health = MaxHealth;
                    Mass = 300;
                    break;                
                case ObjTypes.Barrier:
                    Frame = (int)GameSpriteFrames.EVIL_BARRIER_1;
                    nFrameWidth = sprite.GetFrameWidth(Frame);
                    nFrameHeight = sprite.GetFrameHeight(Frame);
                    AccelerationRate = 0;
                    MaxSpeed = 0;
                    MaxHealth = 500;
                    Health = MaxHealth;
                    Mass = 200;
                    break;

                case ObjTypes.Boulder:
                    AccelerationRate = 0;
                    MaxSpeed = 0;
                    MaxHealth = 600;
                    Mass = 300;
                    // NextDouble gives a value from 0 up to 1, so the scale falls between 0.2 and
                    // 1.0. With 0.5, mass becomes 150, MaxHealth 300, and the width half the width
                    // of frame 0. Height is set equal to width, making the size square.
                    ScaleFactor = 0.2f + (float)(Game1.random.NextDouble() * 0.8f);
                    Mass = (int)(Mass * ScaleFactor);
                    MaxHealth = (int)(MaxHealth * ScaleFactor);
                    Health = MaxHealth;
                    nFrameWidth = (int)(ScaleFactor * sprite.GetFrameWidth(0));
                    nFrameHeight = nFrameWidth;
                    // Random.Next excludes its upper bound, so the angle falls from 1 to 359 and
                    // the frame from 0 to 62. No guns exist yet, so the angle setter turns no
                    // turrets.
                    RotationAngle = Game1.random.Next(1, 360);
                    m_nFrame = Game1.random.Next(0, 63);
                    
                    break;

                case ObjTypes.Fence:
                    Frame = (int)GameSpriteFrames.FENCE_1;
                    nFrameWidth = sprite.GetFrameWidth(Frame);
                    nFrameHeight = sprite.GetFrameHeight(Frame);
                    AccelerationRate = 0;
                    MaxSpeed = 0;
                    MaxHealth = 20;
                    Health = MaxHealth;
                    Mass = 20;
                    break;
                case ObjTypes.XBeam:
                    Frame = (int)GameSpriteFrames.XBEAM_1;
                    nFrameWidth = sprite.GetFrameWidth(Frame);
                    nFrameHeight = sprite.GetFrameHeight(Frame);
                    AccelerationRate = 0;
                    MaxSpeed = 0;
                    MaxHealth = 30;
                    Health = MaxHealth;
                    Mass = 20;
                    break;
                case ObjTypes.HoverTank:
                    Frame = (int)GameSpriteFrames.HOVER_TANK;
                    nFrameWidth = sprite.GetFrameWidth(Frame);
                    nFrameHeight = sprite.GetFrameHeight(Frame);
                    AddTurret(GameSpriteFrames.TANK_TURRET_1);
                    // Four fan mounts at the corners of a square in the hull frame, drawn by
                    // DrawComponents with the animated fan frames.
                    PlaceComponent(14, 14);
                    PlaceComponent(54, 14);
                    PlaceComponent(14, 54);
                    PlaceComponent(54, 54);
                    RotationTurnSpeed = 1.0f;
                    MaxConstantMotionState = 5;
                    ConstantMotionStateChangeSpeed = 0.6f;
                    // The reverse rate and reverse speed are assigned after their forward setters,
                    // because those setters overwrite the reverse values.
                    AccelerationRate = 0.05f;
                    AccelerationRateReverse = AccelerationRate;
                    MaxSpeed = 3.0f;
                    MaxSpeedReverse = MaxSpeed;
                    MaxHealth = 700;
                    Health = MaxHealth;
                    // Traction, SlideSpeed and Mass are only stored here; nothing in this class
                    // reads them.
                    Traction = 0.02f;
                    SlideSpeed = 0;
                    Mass = 200;
                    break;

                case ObjTypes.Tank_Munition_1:
                    Frame = (int)GameSpriteFrames.TANK_MUNITION_1;
                    break;

                case ObjTypes.Gun_Munition_1:
                    Frame = (int)GameSpriteFrames.GUN_MUNITION_1;
                    break;

                case ObjTypes.Gun_Munition_2:
                    Frame = (int)GameSpriteFrames.GUN_MUNITION_2;
                    break;
            }

            // Types that never set a brake rate brake at their acceleration rate. For static types
            // both are zero.
            if (BrakeRate == 0)
                BrakeRate = AccelerationRate;

            SetSize(nFrameWidth, nFrameHeight);
        }

        /// <summary>
        /// Reports velocity signed for the asked direction. With VelocityDownUp at -2, UP gives 2
        /// and DOWN gives -2; any other direction gives 0.
        /// </summary>
        public float GetUpOrDownVelocity(Dirs Dir)
        {
            switch (Dir)
            {
                case Dirs.UP:
                    return VelocityUp;
                case Dirs.DOWN:
                    return VelocityDown;
                default:
                    return 0.0f;
            }
        }

        /// <summary>
        /// Stores the integer bound with the sign for the direction: UP stores it negated, DOWN
        /// stores it as given; other directions change nothing.
        /// </summary>
        private void SetUpOrDownVelocity(Dirs Dir, int nVelocity)
        {
            switch (Dir)
            {
                case Dirs.UP:
                    VelocityDownUp = nVelocity * -1;
                    break;
                case Dirs.DOWN:
                    VelocityDownUp = nVelocity;
                    break;
            }
        }

        /// <summary>
        /// Only downward speed is clamped, at GameConstants.TerminalVelocity; upward increases are
        /// unlimited here, and other directions change nothing.
        /// </summary>
        public void IncreaseUpOrDownVelocity(Dirs Dir, float fIncrease)
        {
            switch (Dir)
            {
                case Dirs.DOWN:
                    VelocityDownUp += fIncrease;
                    if (VelocityDownUp >= GameConstants.TerminalVelocity)
                    {
                        VelocityDownUp = GameConstants.TerminalVelocity;
                    }
                    break;
                case Dirs.UP:
                    VelocityDownUp -= fIncrease;
                    break;
            }
        }

        /// <summary>
        /// Compares the direction-relative speed against the bound. Going UP from VelocityDownUp -2
        /// with an increase of 2 and a bound of 3 gives -4. That reads as 4 upward, which reaches
        /// 3, so the value is reset to -3.
        /// </summary>
        public void BoundedIncreaseUpOrDownVelocity(Dirs Dir, float fIncrease, int nBound)
        {
            IncreaseUpOrDownVelocity(Dir, fIncrease);
            if (GetUpOrDownVelocity(Dir) >= nBound)
            {
                SetUpOrDownVelocity(Dir, nBound);
            }
        }

        /// <summary>
        /// Pushes velocity along the hull's facing by AccelerationRate and caps the total speed at
        /// MaxSpeed.
        /// </summary>
        public void BoundedIncreaseVelocity()
        {
            BoundedChangeVelocity(AccelerationRate, RotationAngle, MaxSpeed);
        }

        public void BoundedDecreaseVelocity()
        {
            // Pushes along the opposite facing by the reverse rate. The cap applies to the total
            // speed in any direction, so a unit coasting forward above MaxSpeedReverse is slowed
            // to it.
            BoundedChangeVelocity(AccelerationRateReverse, RotationAngle - 180, MaxSpeedReverse);
        }

        public void UpdateVelocitySpeedAndAngle()
        {
            // Derives polar form from the vector, so VelocitySpeed is a distance and never
            // negative.
            VelocityAngle = GameUtils.CalculateAngle(Vector2.Zero, Velocity);
            VelocitySpeed = GameUtils.CalculateDistance(Vector2.Zero, Velocity);
        }

        /// <summary>
        /// Rebuilds the vector from the polar pair, the inverse of UpdateVelocitySpeedAndAngle.
        /// </summary>
        public void UpdateVelocityVector()
        {
            Velocity = GameUtils.CalculateVelocity(VelocityAngle, VelocitySpeed);
        }

        public void BoundedChangeVelocity(float fChange, float fAngle, float fBound)
        {
            // this will add to the velocity vector x and y values
            Vector2 newPos = GameUtils.CalculateNewPosition(Position, fAngle, fChange);
            // Subtracting Position from the shifted point leaves just the step vector: fChange
            // long in direction fAngle.
            BoundedAddVelocityXY(newPos.X - Position.X, newPos.Y - Position.Y, fBound);
        }

        /// <summary>
        /// Adds the components, then if the new speed is above fBound, shrinks it to fBound while
        /// keeping the direction. Adding (1,0) to (3,0) with a bound of 3 gives speed 4, which is
        /// capped back to (3,0).
        /// </summary>
        public void BoundedAddVelocityXY(float fAddX, float fAddY, float fBound)
        {
            Velocity.X += fAddX;
            Velocity.Y += fAddY;
            UpdateVelocitySpeedAndAngle();
            if (VelocitySpeed > fBound)
            {
                VelocitySpeed = fBound;
                UpdateVelocityVector();
            }
        }

        public void BoundedAddVelocityX(float fAdd, float fBound)
        {
            BoundedAddVelocityXY(fAdd, 0, fBound);
        }

        public void BoundedAddVelocityY(float fAdd, float fBound)
        {
            BoundedAddVelocityXY(0, fAdd, fBound);
        }



        /// <summary>
        /// Reduces VelocitySpeed toward zero by fAmount without passing it, then rebuilds the
        /// vector. Speed 2 with amount 0.5 becomes 1.5. The speed pair must already match the
        /// vector, since this reads VelocitySpeed and VelocityAngle without recomputing them.
        /// </summary>
        public void TendVelocityToZero(float fAmount)
        {
            if (VelocitySpeed > 0)
            {
                VelocitySpeed -= fAmount;
                if (VelocitySpeed <= 0) VelocitySpeed = 0;
            }
            else
            {
                VelocitySpeed += fAmount;
                if (VelocitySpeed >= 0) VelocitySpeed = 0;
            }
            UpdateVelocityVector();
        }

        /// <summary>
        /// Goes through the RotationAngle setter, so angle wrapping and turret following apply;
        /// RotateLeft does the same.
        /// </summary>
        public void RotateRight(float fDegrees)
        {
            RotationAngle += fDegrees;
        }

        public void RotateLeft(float fDegrees)
        {
            RotationAngle -= fDegrees;
        }

        /// <summary>
        /// Null sorts before, any SpriteObj compares equal, and any other type throws
        /// ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null) return -1;
            SpriteObj SpriteToCompareTo = obj as SpriteObj;

            if (SpriteToCompareTo != null)
            {
                return 0;
            }
            else
            {
                throw new ArgumentException("Object is not a SpriteObj!");
            }

        }

        public void PlaceComponent(Vector2 Position)
        {
            PlaceComponent(Position.X, Position.Y);
        }

        /// <summary>
        /// Appends without checking for duplicates; the same offset added twice is drawn twice.
        /// </summary>
        public void PlaceComponent(float X, float Y)
        {
            Vector2 Position = Vector2.Zero;
            Position.X = X;
            Position.Y = Y;
            ComponentPositions.Add(Position);
        }

        /// <summary>
        /// With HoverTank values (speed 0.6, maximum 5) the counter climbs 0, 0.6, 1.2 and so on,
        /// and resets to 0 once it reaches 6. Each fan frame therefore shows for one or two calls.
        /// </summary>
        public void IncreaseConstantMotionState()
        {
            ConstantMotionState += ConstantMotionStateChangeSpeed;
            if (ConstantMotionState >= MaxConstantMotionState + 1)
                ConstantMotionState = 0;
        }

        /// <summary>
        /// Maps the integer part 0 to 5 onto the six fan frames. Other types, and values outside
        /// that range, get frame index 0.
        /// </summary>
        public int GetFrameForConstantMotionState()
        {
            int nRetVal = 0;
            if (ObjType == ObjTypes.HoverTank)
            {
                switch ((int)ConstantMotionState)
                {
                    case 0: nRetVal = (int)GameSpriteFrames.FAN_1A;
                        break;
                    case 1: nRetVal = (int)GameSpriteFrames.FAN_1B;
                        break;                         
                    case 2: nRetVal = (int)GameSpriteFrames.FAN_1C;
                        break;              
                    case 3: nRetVal = (int)GameSpriteFrames.FAN_1D;
                        break;  
                    case 4: nRetVal = (int)GameSpriteFrames.FAN_1E;
                        break;                          
                    case 5: nRetVal = (int)GameSpriteFrames.FAN_1F;
                        break;                        
                }
            }
            
            return nRetVal;         
        }

        public void SetSize(int newSizeX, int newSizeY)
        {
            // Keeps the current SizeZ.
            SetSize(newSizeX, newSizeY, SizeZ);
        }

        public void SetSize(int newSizeX, int newSizeY, int newSizeZ)
        {
            SizeX = newSizeX;
            SizeY = newSizeY;
            SizeZ = newSizeZ;

            // The radius is half the diagonal, the distance from the top-left to the centre; a 64
            // by 64 object gets about 45.25. Only the radius is set here, and the centre is
            // updated by the position setters.
            Sphere.Radius = GameUtils.CalculateDistance(Position, CenterPosition);

            // A rotation origin still at (0,0) counts as unset and becomes the frame centre, using
            // integer halving.
            if (m_RotationOrigin.X == 0 && m_RotationOrigin.Y == 0)
            {
                m_RotationOrigin.X = newSizeX / 2;
                m_RotationOrigin.Y = newSizeY / 2;
            }
            if (HasGuns)
            {
                foreach (Turret aTurret in Guns)
                {
                    // Turrets still at (0,0), which covers any added in the constructor before the
                    // origin was known, are moved to the rotation origin and marked as centred.
                    if (aTurret.CenterPositionOnHost.X == 0 && aTurret.CenterPositionOnHost.Y == 0)
                        PlaceTurret(aTurret, m_RotationOrigin);
                }
            }
        }

        /// <summary>
        /// Screen position is world position minus the player's viewing position plus the screen
        /// centre. X 500, viewing X 400 and centre X 320 give a screen X of 420.
        /// </summary>
        public Vector2 GetDrawPosition(int playerX, int playerY, Vector2 centerPos)
        {
            Vector2 drawPosition = Vector2.Zero;
            drawPosition.X = X;
            drawPosition.Y = Y;
            drawPosition.X += centerPos.X;
            drawPosition.Y += centerPos.Y;
            drawPosition.X -= playerX;
            drawPosition.Y -= playerY;
            return drawPosition;
        }

        public void Draw(Game1 game)
        {
            // Passes Frame on to the private overload.
            Draw(game, Frame);
        }

        /// <summary>
        /// Draws a line by stretching the blank texture: rotated by the atan2 angle between the
        /// points, anchored at point1 with a zero origin, and scaled by (length, width). If blank
        /// is a single pixel, that gives a line length pixels long and width pixels thick.
        /// </summary>
        private void DrawLine(SpriteBatch batch, Texture2D blank,
              float width, Color color, Vector2 point1, Vector2 point2)
        {
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float length = Vector2.Distance(point1, point2);

            batch.Draw(blank, point1, null, color,
                       angle, Vector2.Zero, new Vector2(length, width),
                       SpriteEffects.None, 0);
        }
    }
}
