/*
 * Sets up and animates sprite vehicles. The constructor first works out where the side treads go,
 * then switches on the object type. For each type it adds and places turrets, picks the start
 * frame and bounding size, and sets turning, acceleration, speed, health, mass and traction. After
 * the switch it gives BrakeRate a default and calls SetSize. At run time, callers step the left
 * and right track states with the Increase and Decrease methods, which either wrap around or, for
 * legged types, bounce between 0 and a maximum. GetFrameForLTrackState and GetFrameForRTrackState
 * then turn the truncated states into sprite frame indexes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary;

namespace BrasaNia
{
    /// <summary>
    /// Sprite-based vehicle whose turrets, movement tuning, health, mass and track or leg animation
    /// are set per ObjTypes in the constructor. Types without a case keep the size and tuning
    /// that SpriteObj gave them.
    /// </summary>
    public class Vehicle : SpriteObj
    {
        public Vehicle(ObjTypes thisObjType, Sprite sprite, int nID)
            : base(thisObjType, sprite, nID)
        {
            // Only BattleTank and BigBoy get non-zero offsets. The method reads nothing but
            // ObjType and the sprite's frame sizes, so it does not depend on anything the switch
            // below sets.
            CalculateTrackOffsets();

            // Only cases that measure frames overwrite these. Whatever they hold after the switch
            // goes to SetSize.
            int nWidth = SizeX;
            int nHeight = SizeY;

            // A type with no case keeps m_VehicleType None, m_fMaxTrackState 0 and
            // TrackStateChangeSpeed 1. Its state goes from 0 to 1 and wraps straight back to 0,
            // and a decrease gives 0.5, so it always truncates to 0.
            switch (thisObjType)
            {
                case ObjTypes.BattleTank:
                {
                    m_VehicleType = VehicleTypes.Tracked;
                    AddTurret(GameSpriteFrames.TANK_TURRET_1);
                    // The full width is both treads plus the body between them: treads 12 wide and
                    // a body 40 wide give 12*2+40 = 64. The height is the tread frame's height,
                    // not the body's.
                    nWidth = sprite.GetFrameWidth((int)GameSpriteFrames.TANK_TREAD_1L) * 2;
                    nWidth += sprite.GetFrameWidth((int)GameSpriteFrames.TANK_BODY);
                    nHeight = sprite.GetFrameHeight((int)GameSpriteFrames.TANK_TREAD_1L);
                    RotationTurnSpeed = 2;
                    // A maximum of 3 with a step of 0.3 lets the state run 0, 0.3 … 3.9 before it
                    // wraps at 4, so it truncates to 0 to 3, matching the four TANK_TREAD frames
                    // per side.
                    m_fMaxTrackState = 3;
                    TrackStateChangeSpeed = 0.3f;
                    AccelerationRate = 0.2f;
                    MaxSpeed = 2.00f;
                    MaxHealth = 1000;
                    Health = MaxHealth;
                    Mass = 300;
                }
                break;
                

                case ObjTypes.FatBottom:
                {
                    m_VehicleType = VehicleTypes.Tracked;
                    AddTurret(GameSpriteFrames.EVIL_TURRET_GUN_1);
                    // The start frame matches what GetFrameForLTrackState returns for state 0.
                    this.Frame = (int)GameSpriteFrames.EVIL_FATBOTTOM_F1;
                    nWidth = sprite.GetFrameWidth((int)GameSpriteFrames.EVIL_FATBOTTOM_F1);
                    nHeight = sprite.GetFrameHeight((int)GameSpriteFrames.EVIL_FATBOTTOM_F1);
                    RotationTurnSpeed = 1;
                    // A maximum of 1 with a step of 0.5 gives the states 0, 0.5, 1 and 1.5 before
                    // the wrap, so the frame alternates between F1 and F2 every two steps.
                    m_fMaxTrackState = 1;
                    TrackStateChangeSpeed = 0.5f;
                    AccelerationRate = 0.12f;
                    MaxSpeed = 1.5f;
                    MaxHealth = 150;
                    Health = MaxHealth;
                    Mass = 25;
                }
                break;

                case ObjTypes.BabyCrawler:
                {
                    m_VehicleType = VehicleTypes.Legged;
                    AddTurret(GameSpriteFrames.EVIL_TURRET_GUN_1);
                    this.MainGun.Fixed = true;

                    this.Frame = (int)GameSpriteFrames.EVIL_BABY_CRAWLER_1A;
                    nWidth = sprite.GetFrameWidth((int)GameSpriteFrames.EVIL_BABY_CRAWLER_1A);
                    nHeight = sprite.GetFrameHeight((int)GameSpriteFrames.EVIL_BABY_CRAWLER_1A);
                    RotationTurnSpeed = 3;
                    // Legged, with a maximum of 5 and a step of 0.22. The state climbs to about
                    // 4.84. The next step would pass 5, so it is undone and the direction flips,
                    // and the state falls back toward 0. It therefore truncates to 0 to 4, the
                    // five BABY_CRAWLER frames.
                    m_fMaxTrackState = 5;
                    TrackStateChangeSpeed = 0.22f;
                    AccelerationRate = 0.30f;
                    MaxSpeed = 2.20f;
                    MaxHealth = 40;
                    Health = MaxHealth;
                    Mass = 10;
                    Traction = 0.5f;
                }
                break;

                case ObjTypes.ArmorPup:
                {
                    m_VehicleType = VehicleTypes.Tracked;
                    AddTurret(GameSpriteFrames.EVIL_TURRET_GUN_FIXED_1);

                    this.Frame = (int)GameSpriteFrames.EVIL_ARMOR_PUP_1A;
                    nWidth = sprite.GetFrameWidth((int)GameSpriteFrames.EVIL_ARMOR_PUP_1A);
                    nHeight = sprite.GetFrameHeight((int)GameSpriteFrames.EVIL_ARMOR_PUP_1A);
                    RotationTurnSpeed = 2;
                    // Same maximum and step as BattleTank, so the state truncates to 0 to 3,
                    // matching ARMOR_PUP 1A to 1D.
                    m_fMaxTrackState = 3;
                    TrackStateChangeSpeed = 0.3f;
                    AccelerationRate = 0.15f;
                    MaxSpeed = 1.80f;
                    MaxHealth = 100;
                    Health = MaxHealth;
                    Mass = 20;
                }
                break;

                case ObjTypes.Jeep:
                    {
                        m_VehicleType = VehicleTypes.Wheeled;
                        // The turret is kept in a variable so that PlaceTurret can move it once
                        // the frame size is known.
                        Turret turret = AddTurret(GameSpriteFrames.JEEP_TURRET);
                        this.Frame = (int)GameSpriteFrames.JEEP_F1;
                        nWidth = sprite.GetFrameWidth((int)GameSpriteFrames.JEEP_F1);
                        nHeight = sprite.GetFrameHeight((int)GameSpriteFrames.JEEP_F1);

                        // x is half the Jeep frame width, so this call must come after nWidth is
                        // measured. y is fixed at 34.
                        PlaceTurret(turret, nWidth / 2, 34);

                        RotationTurnSpeed = 1.5f;
                        m_fMaxTrackState = 1;
                        TrackStateChangeSpeed = 0.5f;
                        AccelerationRate = 0.05f;
                        // Both are derived from AccelerationRate, so they must come after it:
                        // 0.05/3 ≈ 0.0167 for braking and 0.025 for reverse. Because BrakeRate is
                        // non-zero, the default after the switch leaves it alone.
                        BrakeRate = AccelerationRate / 3;
                        AccelerationRateReverse = AccelerationRate / 2;

                        MaxSpeed = 3.00f;
                        SlideSpeed = 3.00f;
                        MaxHealth = 400;
                        Health = MaxHealth;
                        Traction = 0.50f;
                        Mass = 100;
                        break;
                    }

                case ObjTypes.BigBoy:
                    {
                        m_VehicleType = VehicleTypes.Tracked;
                        // nWidth must be measured before the turrets, because three of them are
                        // placed at nWidth/2.
                        nWidth = sprite.GetFrameWidth((int)GameSpriteFrames.EVIL_BIGBOY_TREAD_1L) * 2;
                        nWidth += sprite.GetFrameWidth((int)GameSpriteFrames.EVIL_BIGBOY_BODY);
                        nHeight = sprite.GetFrameHeight((int)GameSpriteFrames.EVIL_BIGBOY_TREAD_1L);

                        Turret turret;

                        // Nine turrets form a three-by-three grid, with x at 30, half the width
                        // and 86, and rows at y 24, 86 and 55 in the order added. Each one's
                        // FiringRate is raised by a different step from 0.01 to 0.09, so no two
                        // end up with the same rate.
                        turret = AddTurret(GameSpriteFrames.EVIL_TURRET_GUN_1);
                        PlaceTurret(turret, 30, 24);
                        turret.FiringRate += 0.01f;

                        turret = AddTurret(GameSpriteFrames.EVIL_TURRET_GUN_2);
                        PlaceTurret(turret, nWidth / 2, 24);
                        turret.FiringRate += 0.02f;

                        turret = AddTurret(GameSpriteFrames.EVIL_TURRET_GUN_1);
                        PlaceTurret(turret, 86, 24);
                        turret.FiringRate += 0.03f;

                        turret = AddTurret(GameSpriteFrames.EVIL_TURRET_GUN_1);
                        PlaceTurret(turret, 30, 86);
                        turret.FiringRate += 0.04f;

                        turret = AddTurret(GameSpriteFrames.EVIL_TURRET_GUN_2);
                        PlaceTurret(turret, nWidth / 2, 86);
                        turret.FiringRate += 0.05f;

                        turret = AddTurret(GameSpriteFrames.EVIL_TURRET_GUN_1);
                        PlaceTurret(turret, 86, 86);
                        turret.FiringRate += 0.06f;

                        turret = AddTurret(GameSpriteFrames.EVIL_TURRET_GUN_1);
                        PlaceTurret(turret, 30, 55);
                        turret.FiringRate += 0.07f;

                        turret = AddTurret(GameSpriteFrames.EVIL_TURRET_GUN_2);
                        PlaceTurret(turret, nWidth / 2, 55);
                        turret.FiringRate += 0.08f;

                        turret = AddTurret(GameSpriteFrames.EVIL_TURRET_GUN_1);
                        PlaceTurret(turret, 86, 55);
                        turret.FiringRate += 0.09f;

                        RotationTurnSpeed = 0.5f;
                        // Tracked with a maximum of 4 and a step of 0.3: the state runs up to 4.8
                        // and wraps at 5.1, so it truncates to 0 to 4, the five BIGBOY tread
                        // frames per side.
                        m_fMaxTrackState = 4;
                        TrackStateChangeSpeed = 0.3f;
                        AccelerationRate = 0.2f;
                        MaxSpeed = 1.00f;
                        MaxHealth = 10000;
                        Health = MaxHealth;
                        Mass = 1200;
                    }
                    break;

                case ObjTypes.Viper:
                    {
                        m_VehicleType = VehicleTypes.Legged;
                        Turret t;

                        t = AddTurret(GameSpriteFrames.TURRET_MACHINEGUN_1);
                        PlaceTurret(t, 41, 17);
                        // Both Viper turrets are marked Fixed right after they are placed.
                        t.Fixed = true;

                        t = AddTurret(GameSpriteFrames.TURRET_FLAMETHROWER_1);
                        PlaceTurret(t, 17, 27);
                        t.Fixed = true;

                        this.Frame = (int)GameSpriteFrames.EVIL_VIPER_1A;
                        nWidth = sprite.GetFrameWidth((int)GameSpriteFrames.EVIL_VIPER_1A);
                        nHeight = sprite.GetFrameHeight((int)GameSpriteFrames.EVIL_VIPER_1A);
                        RotationTurnSpeed = 2;
                        // Same bounce as BabyCrawler, with a maximum of 5 and a step of 0.22, so
                        // the state truncates to 0 to 4, matching VIPER 1A to 1E.
                        m_fMaxTrackState = 5;
                        TrackStateChangeSpeed = 0.22f;
                        AccelerationRate = 0.15f;
                        MaxSpeed = 1.80f;
                        MaxHealth = 140;
                        Health = MaxHealth;
                        Mass = 100;
                        Traction = 0.75f;
                    }
                    break;

                case ObjTypes.CommRover:
                    {
                        m_VehicleType = VehicleTypes.Wheeled;

                        this.Frame = (int)GameSpriteFrames.EVIL_COMMROVER_F1;
                        nWidth = sprite.GetFrameWidth((int)GameSpriteFrames.EVIL_COMMROVER_F1);
                        nHeight = sprite.GetFrameHeight((int)GameSpriteFrames.EVIL_COMMROVER_F1);

                        RotationTurnSpeed = 1.5f;
                        // A maximum of 1 with a step of 0.5 alternates the frame between COMMROVER
                        // F1 and F2, as for FatBottom.
                        m_fMaxTrackState = 1;
                        TrackStateChangeSpeed = 0.5f;
                        AccelerationRate = 0.1f;

                        MaxSpeed = 2.5f;
                        MaxHealth = 300;
                        Health = MaxHealth;
                        Traction = 0.50f;
                        Mass = 100;
                        break;
                    }

            }

            // Of these cases only the Jeep sets BrakeRate. Any vehicle whose BrakeRate is still 0
            // here brakes at its acceleration rate, 0.2 for BattleTank.
            if (BrakeRate == 0)
            {
                BrakeRate = AccelerationRate;
            }

            // Called once after the switch; a type with no case reaches here with the size
            // SpriteObj set.
            SetSize(nWidth, nHeight);
        }

        /// <summary>
        /// None for any type the constructor has no case for.
        /// </summary>
        public VehicleTypes VehicleType
        {
            get { return m_VehicleType; }
        }

        /// <summary>
        /// The cast truncates toward zero, so a state of 3.9 reads as 3. The frame lookups switch
        /// on this integer.
        /// </summary>
        public int LTrackState
        {
            get { return (int)m_fLTrackState; }
        }
        public int RTrackState
        {
            get { return (int)m_fRTrackState; }
        }

        /// <summary>
        /// These stay 0 for every type except BattleTank and BigBoy.
        /// </summary>
        public int LTrackXOffset
        {
            get { return m_nLTrackXOffset; }
        }
        public int LTrackYOffset
        {
            get { return m_nLTrackYOffset; }
        }

        public int RTrackXOffset
        {
            get { return m_nRTrackXOffset; }
        }
        public int RTrackYOffset
        {
            get { return m_nRTrackYOffset; }
        }

        /// <summary>
        /// These step by TrackStateChangeSpeed. The overloads below take an explicit step instead.
        /// </summary>
        public void IncreaseLTrackState()
        {
            IncreaseLTrackState(m_fTrackStateChangeSpeed);
        }
        public void IncreaseRTrackState()
        {
            IncreaseRTrackState(m_fTrackStateChangeSpeed);
        }
        public void DecreaseLTrackState()
        {
            DecreaseLTrackState(m_fTrackStateChangeSpeed);
        }
        public void DecreaseRTrackState()
        {
            DecreaseRTrackState(m_fTrackStateChangeSpeed);
        }

        /// <summary>
        /// Defaults to 1 through its field initializer, and the constructor overrides it for each
        /// configured type.
        /// </summary>
        public float TrackStateChangeSpeed
        {
            get { return m_fTrackStateChangeSpeed; }
            set { m_fTrackStateChangeSpeed = value; }
        }

        /// <summary>
        /// The private field is passed by ref so that the shared stepping logic updates it in
        /// place.
        /// </summary>
        public void IncreaseLTrackState(float fVal)
        {
            IncreaseTrackState(ref m_fLTrackState, fVal);
        }
        public void IncreaseRTrackState(float fVal)
        {
            IncreaseTrackState(ref m_fRTrackState, fVal);
        }

        public void DecreaseLTrackState(float fVal)
        {
            DecreaseTrackState(ref m_fLTrackState, fVal);
        }
        public void DecreaseRTrackState(float fVal)
        {
            DecreaseTrackState(ref m_fRTrackState, fVal);
        }

        /// <summary>
        /// Does nothing for non-legged types. Only the legged branches below call it.
        /// </summary>
        private void ToggleTrackStateReverse()
        {
            if (this.VehicleType == VehicleTypes.Legged)
            {
                TrackStateReverse = !TrackStateReverse;
            }
        }

        /// <summary>
        /// Moves one state forward. Legged types bounce between 0 and m_fMaxTrackState, and every
        /// other type counts up and wraps to 0. The method is public and takes any float by ref, so
        /// a caller can step its own value the same way.
        /// </summary>
        public void IncreaseTrackState( ref float fState, float fVal )
        {
            if (this.VehicleType == VehicleTypes.Legged)
            {
                // One TrackStateReverse flag serves both tracks, so a bounce on either state flips
                // the direction for both.
                if (TrackStateReverse)
                {
                    fState -= fVal;
                }
                else
                {
                    fState += fVal;
                }

                // A step that overshoots is undone rather than clamped. The call that hits a bound
                // leaves the state where it was and only flips the direction.
                if (fState > m_fMaxTrackState)
                {
                    fState -= fVal;
                    ToggleTrackStateReverse();
                }
                else if (fState < 0)
                {
                    fState += fVal;
                    ToggleTrackStateReverse();
                }
            }
            else
            {
                fState += fVal;
                // Wraps once the state reaches max+1 and drops any overshoot: for BattleTank,
                // 3.9+0.3 = 4.2 ≥ 4 becomes 0.
                if (fState >= (m_fMaxTrackState + 1))
                {
                    fState = 0;
                }
            }
        }

        /// <summary>
        /// Moves one state backward. For legged types the direction under the same flag is opposite
        /// to IncreaseTrackState, with the same undo-and-flip at each bound.
        /// </summary>
        public void DecreaseTrackState(ref float fState, float fVal)
        {
            if (this.VehicleType == VehicleTypes.Legged)
            {
                if (TrackStateReverse)
                {
                    fState += fVal;
                }
                else
                {
                    fState -= fVal;
                }

                if (fState > m_fMaxTrackState)
                {
                    fState -= fVal;
                    ToggleTrackStateReverse();
                }
                else if (fState < 0)
                {
                    fState += fVal;
                    ToggleTrackStateReverse();
                }
            }
            else
            {
                fState -= fVal;
                if (fState < 0)
                {
                    // Wraps to max+0.5, which truncates to the last frame index. For BattleTank,
                    // 0−0.3 becomes 3.5 and reads as 3, then steps on to 3.2 and 2.9.
                    fState = m_fMaxTrackState + 0.5f;
                }
            }
        }

        /// <summary>
        /// Maps ObjType and the truncated left state to a frame index. It returns 0, the TANK_BODY
        /// index, when the type or the state has no case. For types with one body frame, such as
        /// FatBottom, Jeep and the legged types, this left state alone drives the animation.
        /// </summary>
        public int GetFrameForLTrackState()
        {
            int frame = 0;

            switch (ObjType)
            {
                case ObjTypes.BattleTank:
                    {
                        switch (LTrackState)
                        {
                            case 0:
                                frame = (int)GameSpriteFrames.TANK_TREAD_1L;
                                break;
                            case 1:
                                frame = (int)GameSpriteFrames.TANK_TREAD_2L;
                                break;
                            case 2:
                                frame = (int)GameSpriteFrames.TANK_TREAD_3L;
                                break;
                            case 3:
                                frame = (int)GameSpriteFrames.TANK_TREAD_4L;
                                break;
                        }
                    }
                    break;

                case ObjTypes.FatBottom:
                    {
                        switch (LTrackState)
                        {
                            case 0:
                                frame = (int)GameSpriteFrames.EVIL_FATBOTTOM_F1;
                                break;
                            case 1:
                                frame = (int)GameSpriteFrames.EVIL_FATBOTTOM_F2;
                                break;
                        }
                    }
                    break;

                case ObjTypes.BabyCrawler:
                    {
                        switch (LTrackState)
                        {
                            case 0:
                                frame = (int)GameSpriteFrames.EVIL_BABY_CRAWLER_1A;
                                break;
                            case 1:
                                frame = (int)GameSpriteFrames.EVIL_BABY_CRAWLER_1B;
                                break;
                            case 2:
                                frame = (int)GameSpriteFrames.EVIL_BABY_CRAWLER_1C;
                                break;
                            case 3:
                                frame = (int)GameSpriteFrames.EVIL_BABY_CRAWLER_1D;
                                break;
                            case 4:
                                frame = (int)GameSpriteFrames.EVIL_BABY_CRAWLER_1E;
                                break;
                        }
                    }
                    break;

                case ObjTypes.ArmorPup:
                    {
                        switch (LTrackState)
                        {
                            case 0:
                                frame = (int)GameSpriteFrames.EVIL_ARMOR_PUP_1A;
                                break;
                            case 1:
                                frame = (int)GameSpriteFrames.EVIL_ARMOR_PUP_1B;
                                break;
                            case 2:
                                frame = (int)GameSpriteFrames.EVIL_ARMOR_PUP_1C;
                                break;
                            case 3:
                                frame = (int)GameSpriteFrames.EVIL_ARMOR_PUP_1D;
                                break;
                        }
                    }
                    break;

                case ObjTypes.Jeep:
                    {
                        switch (LTrackState)
                        {
                            case 0:
                                frame = (int)GameSpriteFrames.JEEP_F1;
                                break;
                            case 1:
                                frame = (int)GameSpriteFrames.JEEP_F2;
                                break;
                        }
                    }
                    break;

                case ObjTypes.HoverTank:
                    {
                        switch (LTrackState)
                        {
                            case 0:
                                frame = (int)GameSpriteFrames.FAN_1A;
                                break;
                            case 1:
                                frame = (int)GameSpriteFrames.FAN_1B;
                                break;
                            case 2:
                                frame = (int)GameSpriteFrames.FAN_1C;
                                break;
                            case 3:
                                frame = (int)GameSpriteFrames.FAN_1D;
                                break;
                            case 4:
                                frame = (int)GameSpriteFrames.FAN_1E;
                                break;
                            case 5:
                                frame = (int)GameSpriteFrames.FAN_1F;
                                break;
                        }
                    }
                    break;

                case ObjTypes.BigBoy:
                    {
                        // The order is reversed here, so state 0 gives 5L while the right lookup
                        // gives 1R for state 0.
                        switch (LTrackState)
                        {
                            case 0:
                                frame = (int)GameSpriteFrames.EVIL_BIGBOY_TREAD_5L;
                                break;
                            case 1:
                                frame = (int)GameSpriteFrames.EVIL_BIGBOY_TREAD_4L;
                                break;
                            case 2:
                                frame = (int)GameSpriteFrames.EVIL_BIGBOY_TREAD_3L;
                                break;
                            case 3:
                                frame = (int)GameSpriteFrames.EVIL_BIGBOY_TREAD_2L;
                                break;
                            case 4:
                                frame = (int)GameSpriteFrames.EVIL_BIGBOY_TREAD_1L;
                                break;
                        }
                    }
                    break;

                case ObjTypes.Viper:
                    {
                        switch (LTrackState)
                        {
                            case 0:
                                frame = (int)GameSpriteFrames.EVIL_VIPER_1A;
                                break;
                            case 1:
                                frame = (int)GameSpriteFrames.EVIL_VIPER_1B;
                                break;
                            case 2:
                                frame = (int)GameSpriteFrames.EVIL_VIPER_1C;
                                break;
                            case 3:
                                frame = (int)GameSpriteFrames.EVIL_VIPER_1D;
                                break;
                            case 4:
                                frame = (int)GameSpriteFrames.EVIL_VIPER_1E;
                                break;
                        }
                    }
                    break;

                case ObjTypes.CommRover:
                    {
                        switch (LTrackState)
                        {
                            case 0:
                                frame = (int)GameSpriteFrames.EVIL_COMMROVER_F1;
                                break;
                            case 1:
                                frame = (int)GameSpriteFrames.EVIL_COMMROVER_F2;
                                break;
                        }
                    }
                    break;
            }

            return frame;
        }

        /// <summary>
        /// Only BattleTank and BigBoy have right-side frames. Every other type gets 0.
        /// </summary>
        public int GetFrameForRTrackState()
        {
            int frame = 0;

            switch (ObjType)
            {
                case ObjTypes.BattleTank:
                    {
                        switch (RTrackState)
                        {
                            case 0:
                                frame = (int)GameSpriteFrames.TANK_TREAD_1R;
                                break;
                            case 1:
                                frame = (int)GameSpriteFrames.TANK_TREAD_2R;
                                break;
                            case 2:
                                frame = (int)GameSpriteFrames.TANK_TREAD_3R;
                                break;
                            case 3:
                                frame = (int)GameSpriteFrames.TANK_TREAD_4R;
                                break;
                        }
                    }
                    break;

                case ObjTypes.BigBoy:
                    {
                        switch (RTrackState)
                        {
                            case 0:
                                frame = (int)GameSpriteFrames.EVIL_BIGBOY_TREAD_1R;
                                break;
                            case 1:
                                frame = (int)GameSpriteFrames.EVIL_BIGBOY_TREAD_2R;
                                break;
                            case 2:
                                frame = (int)GameSpriteFrames.EVIL_BIGBOY_TREAD_3R;
                                break;
                            case 3:
                                frame = (int)GameSpriteFrames.EVIL_BIGBOY_TREAD_4R;
                                break;
                            case 4:
                                frame = (int)GameSpriteFrames.EVIL_BIGBOY_TREAD_5R;
                                break;
                        }
                    }
                    break;
            }

            return frame;
        }

        /// <summary>
        /// Computes the tread positions relative to the body frame for BattleTank and BigBoy. All
        /// other types leave the offsets at 0.
        /// </summary>
        private void CalculateTrackOffsets()
        {
            switch (ObjType)
            {
                case ObjTypes.BattleTank:
                    {
                        //Left track refers to right side of tank
                        //Right track refers to left side of tank
                        //Right hand rule used

                        //Left track (tank's right)
                        m_nLTrackXOffset = thisSprite.GetFrameWidth((int)GameSpriteFrames.TANK_TREAD_1L) * -1;
                        // Centres the tread vertically on the body using (body height − tread
                        // height)/2, with each half truncated on its own. A body 30 high and a
                        // tread 40 high give 15−20 = −5, so the value can be negative.
                        m_nLTrackYOffset = thisSprite.GetFrameHeight((int)GameSpriteFrames.TANK_BODY)/2;
                        m_nLTrackYOffset -= thisSprite.GetFrameHeight((int)GameSpriteFrames.TANK_TREAD_1L)/2;

                        //Right track (tank's left)
                        m_nRTrackXOffset = thisSprite.GetFrameWidth((int)GameSpriteFrames.TANK_BODY);
                        // Both treads share one vertical offset. Only the x offset differs: one
                        // tread width to the left, one body width to the right.
                        m_nRTrackYOffset = m_nLTrackYOffset;
                    }
                    break;

                case ObjTypes.BigBoy:
                    {
                        //Left track (tank's right)
                        m_nLTrackXOffset = thisSprite.GetFrameWidth((int)GameSpriteFrames.EVIL_BIGBOY_TREAD_1L) * -1;
                        m_nLTrackYOffset = thisSprite.GetFrameHeight((int)GameSpriteFrames.EVIL_BIGBOY_BODY) / 2;
                        m_nLTrackYOffset -= thisSprite.GetFrameHeight((int)GameSpriteFrames.EVIL_BIGBOY_TREAD_1L) / 2;

                        //Right track (tank's left)
                        m_nRTrackXOffset = thisSprite.GetFrameWidth((int)GameSpriteFrames.EVIL_BIGBOY_BODY);
                        m_nRTrackYOffset = m_nLTrackYOffset;
                    }
                    break;
            }
        }

        VehicleTypes m_VehicleType;
        float m_fLTrackState;
        float m_fRTrackState;
        /// <summary>
        /// The upper bound of the state. Wrapping types reset at max+1, and legged types turn back
        /// at max.
        /// </summary>
        float m_fMaxTrackState;
        float m_fTrackStateChangeSpeed = 1;
        int m_nLTrackXOffset;
        int m_nLTrackYOffset;
        int m_nRTrackXOffset;
        int m_nRTrackYOffset;

        /// <summary>
        /// The direction of the legged bounce. It starts false, so IncreaseTrackState counts up
        /// first.
        /// </summary>
        bool TrackStateReverse;
    }
}
