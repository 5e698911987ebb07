/*
 * Describes one gun mounted on a host SpriteObj. SetupTurret is the entry point: it resets the
 * frame list, sets the rotation origin and sphere radius from the base turret frame, appends
 * recoil frames for some turret kinds, and then calls SetupGun. SetupGun fills the firing,
 * munition, explosion and damage stats for the matching GunTypes. After that, the munition size is
 * read from the munition frame that SetupGun chose. At run time, Position follows the host's
 * center plus an offset, and Turn changes the shared angle. ReadyToFireTimer drives both
 * ReadyToFire and the recoil frame that GetTurretFrame picks.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GameLibrary;

namespace BrasaNia
{
    public class Turret
    {
        public SpriteObj Host;

        GunTypes m_GunType;
        public GunTypes GunType
        {
            get { return m_GunType; }
        }
        /// <summary>
        /// This initial value and the next match the TankCannon case, so a setup that does not set
        /// munition fields keeps these.
        /// </summary>
        ObjTypes m_MunitionObjType = ObjTypes.Tank_Munition_1;
        public ObjTypes MunitionObjType
        {
            get { return m_MunitionObjType; }
        }
        GameSpriteFrames m_MunitionFrame = GameSpriteFrames.TANK_MUNITION_1;
        public GameSpriteFrames MunitionFrame
        {
            get { return m_MunitionFrame; }
        }

        Vector2 m_RotationOrigin = Vector2.Zero;
        public Vector2 RotationOrigin
        {
            get { return m_RotationOrigin; }
        }

        /// <summary>
        /// Only Radius is assigned here, set to the base frame's height in SetupTurret. The center
        /// is left to other code.
        /// </summary>
        public BoundingSphere Sphere;
        
        /// <summary>
        /// When false, the offset goes through Host.FindTranslatedPosition before being added to
        /// the host center. When true, it is added unchanged.
        /// </summary>
        public bool CenteredOnHost = true;
        public Vector2 CenterPositionOnHost = Vector2.Zero;
        public List<GameSpriteFrames> TurretFrames = new List<GameSpriteFrames>();
        /// <summary>
        /// Throws if the list is empty. It always holds at least the base frame once SetupTurret
        /// has run.
        /// </summary>
        public GameSpriteFrames TurretFrame { get { return TurretFrames[0]; } }
        public Vector2 Position
        {
            get
            {
                // With no host the turret reports the origin instead of throwing.
                if (Host == null)
                    return Vector2.Zero;

                Vector2 TurretPosition = Host.CenterPosition;
                if (!CenteredOnHost)
                {
                    Vector2 TranslatedPosition = Host.FindTranslatedPosition(CenterPositionOnHost);
                    TurretPosition.X += TranslatedPosition.X;
                    TurretPosition.Y += TranslatedPosition.Y;
                }
                else
                {
                    TurretPosition.X += CenterPositionOnHost.X;
                    TurretPosition.Y += CenterPositionOnHost.Y;
                }
                return TurretPosition;
            }
        }

        /// <summary>
        /// Set to true by SetupGun for FixedShortCannon and ArtilleryCannon. SetupGun never sets it
        /// back to false.
        /// </summary>
        bool m_bFixed;
        public bool Fixed
        {
            get { return m_bFixed; }
            set { m_bFixed = value; }
        }
        float m_fTurnSpeed = 1f;
        public float TurnSpeed
        {
            get { return m_fTurnSpeed; }
            set { m_fTurnSpeed = value; }
        }

        /// <summary>
        /// Public, so callers can change the angle directly. Turn also updates it by ref.
        /// </summary>
        public float m_fAngle;
        public float Angle
        {
            get { return m_fAngle; }
            set { m_fAngle = value; }
        }

        public void Turn()
        {
            Turn(false);
        }
        /// <summary>
        /// Adds or subtracts TurnSpeed once per call, then passes the angle to
        /// GameUtils.NormalizeAngle to wrap it.
        /// </summary>
        public void Turn(bool bReverse)
        {
            if (!bReverse)
                m_fAngle += m_fTurnSpeed;
            else
                m_fAngle -= m_fTurnSpeed;
            GameUtils.NormalizeAngle(ref m_fAngle);
        }

        float m_fFiringRate = 0.04f;
        public float FiringRate
        {
            get { return m_fFiringRate; }
            set { m_fFiringRate = value; }
        }

        int m_nDamage = 50;
        public int Damage
        {
            get { return m_nDamage; }
        }

        /// <summary>
        /// Starts at 1, so a new turret counts as ready at once. ReadyToFire holds while the value
        /// is 1 or more.
        /// </summary>
        float m_fReadyToFireTimer = 1f;
        public float ReadyToFireTimer
        {
            get { return m_fReadyToFireTimer; }
            set { m_fReadyToFireTimer = value; }
        }

        public bool ReadyToFire
        {
            get { return (m_fReadyToFireTimer >= 1f); }
        }

        /// <summary>
        /// Like the velocity below, this starts at the TankCannon value.
        /// </summary>
        float m_MunitionTimer = 80;
        public float MunitionTimer
        {
            get { return m_MunitionTimer; }
        }
        float m_MunitionVelocity = 4.0f;
        public float MunitionVelocity
        {
            get { return m_MunitionVelocity; }
        }

        int m_nMunitionSizeX = 0;
        public int MunitionSizeX
        {
            get { return m_nMunitionSizeX; }
        }
        int m_nMunitionSizeY = 0;
        public int MunitionSizeY
        {
            get { return m_nMunitionSizeY; }
        }

        float m_fExplosionHitScaleFactor = Explosion.DefaultScaleFactor;
        public float ExplosionHitScaleFactor
        {
            get { return m_fExplosionHitScaleFactor; }
        }
        float m_fExplosionHitSpeed = Explosion.DefaultExplosionSpeed;
        public float ExplosionHitSpeed
        {
            get { return m_fExplosionHitSpeed; }
        }
        /// <summary>
        /// By default a miss uses a third of the default scale (about 0.333) and three times the
        /// default speed (0.9). Every SetupGun case that fires a visible munition replaces both
        /// values.
        /// </summary>
        float m_fExplosionMissScaleFactor = Explosion.DefaultScaleFactor / 3;
        public float ExplosionMissScaleFactor
        {
            get { return m_fExplosionMissScaleFactor; }
        }
        float m_fExplosionMissSpeed = Explosion.DefaultExplosionSpeed * 3;
        public float ExplosionMissSpeed
        {
            get { return m_fExplosionMissSpeed; }
        }

        /// <summary>
        /// Only the artillery (0.4) and double cannon (0.2) turrets change this. A smaller value
        /// makes the recoil frames advance faster as the timer rises.
        /// </summary>
        float m_RecoilTimeMultiplier = 1f;
        public float RecoilTimeMultiplier
        {
            get { return m_RecoilTimeMultiplier; }
        }

        /// <summary>
        /// Returns the base frame while ready, or when no recoil frames exist. Otherwise the index
        /// is the frame count times timer/multiplier, clamped to the last index. Example: a tank
        /// turret has 8 frames and multiplier 1, so timer 0.5 gives index 4, TANK_TURRET_1_D.
        /// Artillery has 13 frames and multiplier 0.4, so timer 0.2 gives 6.5, truncated to 6
        /// (ARTILLERY_1G). Any timer of 0.4 or more clamps to index 12 and stays there until the
        /// turret is ready.
        /// </summary>
        public GameSpriteFrames GetTurretFrame()
        {
            GameSpriteFrames Frame = TurretFrame;

            //Animate the turret if in gun recoil...
            if (TurretFrames.Count > 1 && !ReadyToFire)
            {
                float FrameCount = (float)TurretFrames.Count;
                int RecoilFrame = (int)(FrameCount * (m_fReadyToFireTimer / m_RecoilTimeMultiplier));
                if (RecoilFrame >= (int)FrameCount)
                    RecoilFrame = (int)FrameCount - 1;
                Frame = TurretFrames[RecoilFrame];
            }
            return Frame;
        }

        /// <summary>
        /// Depends only on MunitionParticleEngine being assigned. The Flamethrower setup sets the
        /// object type but does not create the engine.
        /// </summary>
        public bool IsParticleGun
        { get { return (MunitionParticleEngine != null); } }
        public ParticleEngine MunitionParticleEngine;

        /// <summary>
        /// Each case overwrites only the fields it names, and the rest keep their earlier or
        /// initial values. The default case records the gun type and changes nothing else.
        /// </summary>
        private void SetupGun(GunTypes NewGunType)
        {
            m_GunType = NewGunType;
            switch (m_GunType)
            {
                case GunTypes.TankCannon:
                    m_MunitionFrame = GameSpriteFrames.TANK_MUNITION_1;
                    m_MunitionObjType = ObjTypes.Tank_Munition_1;
                    
                    m_fFiringRate = 0.04f;
                    m_MunitionTimer = 80;
                    m_MunitionVelocity = 4.0f;

                    m_fExplosionHitScaleFactor = 0.8f;
                    m_fExplosionHitSpeed = 0.3f;
                    m_fExplosionMissScaleFactor = 0.3f;
                    m_fExplosionMissSpeed = 1f;

                    m_nDamage = 100;
                    break;
                case GunTypes.FlakGun:
                    m_MunitionFrame = GameSpriteFrames.GUN_MUNITION_1;
                    m_MunitionObjType = ObjTypes.Gun_Munition_1;

                    m_fFiringRate = 0.1f;
                    m_MunitionTimer = 35;
                    m_MunitionVelocity = 4.0f;
                    m_fExplosionHitScaleFactor = 0.2f;
                    m_fExplosionHitSpeed = 1f;
                    m_fExplosionMissScaleFactor = 0.1f;
                    m_fExplosionMissSpeed = 2f;

                    m_nDamage = 20;
                    break;
                case GunTypes.SmallCannon:
                    m_MunitionFrame = GameSpriteFrames.GUN_MUNITION_2;
                    m_MunitionObjType = ObjTypes.Gun_Munition_2;

                    m_fFiringRate = 0.06f;
                    m_MunitionTimer = 60;
                    m_MunitionVelocity = 4.0f;

                    m_fExplosionHitScaleFactor = 0.4f;
                    m_fExplosionHitSpeed = 0.6f;
                    m_fExplosionMissScaleFactor = 0.2f;
                    m_fExplosionMissSpeed = 1.5f;

                    m_nDamage = 50;
                    break;
                case GunTypes.FixedShortCannon:
                    // Along with ArtilleryCannon, this is one of the two cases that mark the
                    // turret as fixed.
                    m_bFixed = true;
                    m_MunitionFrame = GameSpriteFrames.GUN_MUNITION_2;
                    m_MunitionObjType = ObjTypes.Gun_Munition_2;

                    m_fFiringRate = 0.08f;
                    m_MunitionTimer = 45;
                    m_MunitionVelocity = 3;
                    m_fExplosionHitScaleFactor = 0.3f;
                    m_fExplosionHitSpeed = 0.8f;
                    m_fExplosionMissScaleFactor = 0.15f;
                    m_fExplosionMissSpeed = 1.75f;

                    m_nDamage = 35;
                    break;
                case GunTypes.Blade:
                    // No munition object and a firing rate of 0. Munition frame, timer, velocity
                    // and explosion values are left as they were. TurnSpeed goes through the
                    // property; only this case, TheButcher and DoubleCannon change it.
                    m_MunitionObjType = ObjTypes.None;

                    m_fFiringRate = 0;
                    TurnSpeed = 8;

                    m_nDamage = 50;
                    break;
                case GunTypes.TheButcher:
                    m_MunitionObjType = ObjTypes.None;

                    m_fFiringRate = 0;
                    TurnSpeed = 3;

                    m_nDamage = 250;
                    break;
                case GunTypes.ArtilleryCannon:
                    m_bFixed = true;
                    m_MunitionFrame = GameSpriteFrames.TANK_MUNITION_1;
                    m_MunitionObjType = ObjTypes.Tank_Munition_1;

                    m_fFiringRate = 0.02f;
                    m_MunitionTimer = 100;
                    m_MunitionVelocity = 3f;
                    m_fExplosionHitScaleFactor = 1f;
                    m_fExplosionHitSpeed = 0.3f;
                    m_fExplosionMissScaleFactor = 0.3f;
                    m_fExplosionMissSpeed = 1f;

                    m_nDamage = 100;
                    break;
                // Uses the same values as SmallCannon.
                case GunTypes.JeepCannon:
                    m_MunitionFrame = GameSpriteFrames.GUN_MUNITION_2;
                    m_MunitionObjType = ObjTypes.Gun_Munition_2;

                    m_fFiringRate = 0.06f;
                    m_MunitionTimer = 60;
                    m_MunitionVelocity = 4.0f;

                    m_fExplosionHitScaleFactor = 0.4f;
                    m_fExplosionHitSpeed = 0.6f;
                    m_fExplosionMissScaleFactor = 0.2f;
                    m_fExplosionMissSpeed = 1.5f;

                    m_nDamage = 50;
                    break;
                case GunTypes.Flamethrower:
                    // Sets only the object type and damage. Firing rate, munition frame and
                    // explosion values stay as before.
                    m_MunitionObjType = ObjTypes.ParticleGun;
                    m_nDamage = 100;
                    break;
                case GunTypes.MachineGun:
                    m_MunitionFrame = GameSpriteFrames.GUN_MUNITION_1;
                    m_MunitionObjType = ObjTypes.Gun_Munition_1;

                    m_fFiringRate = 0.2f;
                    m_MunitionTimer = 25;
                    m_MunitionVelocity = 4.0f;
                    m_fExplosionHitScaleFactor = 0.15f;
                    m_fExplosionHitSpeed = 1f;
                    m_fExplosionMissScaleFactor = 0.075f;
                    m_fExplosionMissSpeed = 2f;

                    m_nDamage = 10;
                    break;
                case GunTypes.DoubleCannon:
                    m_MunitionFrame = GameSpriteFrames.TANK_MUNITION_1;
                    m_MunitionObjType = ObjTypes.Tank_Munition_1;

                    // Lowest firing rate and longest munition timer of all the cases, with a slow
                    // TurnSpeed of 0.5.
                    m_fFiringRate = 0.01f;
                    m_MunitionTimer = 150;
                    m_MunitionVelocity = 3;
                    m_fExplosionHitScaleFactor = 1.3f;
                    m_fExplosionHitSpeed = 0.3f;
                    m_fExplosionMissScaleFactor = 0.6f;
                    m_fExplosionMissSpeed = 1f;
                    TurnSpeed = 0.5f;

                    m_nDamage = 150;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The base frame is added first, so TurretFrame and the ready state always show it. Recoil
        /// frames appended afterwards are indexed by GetTurretFrame in the order they are listed.
        /// </summary>
        public void SetupTurret(Sprite theSprite, GameSpriteFrames NewTurretFrame)
        {
            TurretFrames.Clear();
            TurretFrames.Add(NewTurretFrame);
            // Integer division happens before the value is stored, so a 37-pixel-wide frame gives
            // an X of 18. The Y origin is set per case below.
            m_RotationOrigin.X = theSprite.GetFrameWidth((int)NewTurretFrame) / 2; //Rotation always in the Center
            Sphere.Radius = theSprite.GetFrameHeight((int)NewTurretFrame);

            // Each case sets the Y origin, may append recoil frames, and then chooses the gun.
            // Several cases list their lettered frames from the last letter back to A.
            switch (NewTurretFrame)
            {
                case GameSpriteFrames.TANK_TURRET_1:
                    m_RotationOrigin.Y = 45f;
                    TurretFrames.Add(GameSpriteFrames.TANK_TURRET_1_G);
                    TurretFrames.Add(GameSpriteFrames.TANK_TURRET_1_F);
                    TurretFrames.Add(GameSpriteFrames.TANK_TURRET_1_E);
                    TurretFrames.Add(GameSpriteFrames.TANK_TURRET_1_D);
                    TurretFrames.Add(GameSpriteFrames.TANK_TURRET_1_C);
                    TurretFrames.Add(GameSpriteFrames.TANK_TURRET_1_B);
                    TurretFrames.Add(GameSpriteFrames.TANK_TURRET_1_A);
                    SetupGun(GunTypes.TankCannon);
                    break;
                case GameSpriteFrames.EVIL_TURRET_GUN_1:
                    m_RotationOrigin.Y = 18f;
                    SetupGun(GunTypes.FlakGun);
                    break;
                case GameSpriteFrames.EVIL_TURRET_GUN_2:
                    m_RotationOrigin.Y = 34f;
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_GUN_2H);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_GUN_2G);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_GUN_2F);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_GUN_2E);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_GUN_2D);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_GUN_2C);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_GUN_2B);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_GUN_2A);
                    SetupGun(GunTypes.SmallCannon);
                    break;
                case GameSpriteFrames.EVIL_TURRET_BLADE_1:
                    m_RotationOrigin.Y = 31f;
                    SetupGun(GunTypes.Blade);
                    break;
                case GameSpriteFrames.EVIL_TURRET_GUN_FIXED_1:
                    m_RotationOrigin.Y = 31f;
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_GUN_FIXED_1D);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_GUN_FIXED_1C);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_GUN_FIXED_1B);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_GUN_FIXED_1A);
                    SetupGun(GunTypes.FixedShortCannon);
                    break;
                case GameSpriteFrames.EVIL_TURRET_ARTILLERY_1:
                    m_RotationOrigin.Y = 44f;
                    // With 13 frames and multiplier 0.4, the last recoil frame is reached once the
                    // timer passes 0.4.
                    m_RecoilTimeMultiplier = 0.4f;
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_ARTILLERY_1L);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_ARTILLERY_1K);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_ARTILLERY_1J);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_ARTILLERY_1I);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_ARTILLERY_1H);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_ARTILLERY_1G);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_ARTILLERY_1F);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_ARTILLERY_1E);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_ARTILLERY_1D);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_ARTILLERY_1C);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_ARTILLERY_1B);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_ARTILLERY_1A);
                    SetupGun(GunTypes.ArtilleryCannon);
                    break;
                case GameSpriteFrames.EVIL_TURRET_THE_BUTCHER:
                    m_RotationOrigin.Y = 170f;
                    SetupGun(GunTypes.TheButcher);
                    break;
                case GameSpriteFrames.JEEP_TURRET:
                    m_RotationOrigin.Y = 20f;
                    SetupGun(GunTypes.JeepCannon);
                    break;
                case GameSpriteFrames.TURRET_FLAMETHROWER_1:
                    m_RotationOrigin.Y = 24f;
                    SetupGun(GunTypes.Flamethrower);
                    break;
                case GameSpriteFrames.TURRET_MACHINEGUN_1:
                    m_RotationOrigin.Y = 15f;
                    SetupGun(GunTypes.MachineGun);
                    break;
                case GameSpriteFrames.EVIL_TURRET_DOUBLE_CANNON:
                    m_RotationOrigin.Y = 73f;
                    m_RecoilTimeMultiplier = 0.2f; 
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_DOUBLE_CANNON_I);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_DOUBLE_CANNON_H);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_DOUBLE_CANNON_G);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_DOUBLE_CANNON_F);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_DOUBLE_CANNON_E);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_DOUBLE_CANNON_D);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_DOUBLE_CANNON_C);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_DOUBLE_CANNON_B);
                    TurretFrames.Add(GameSpriteFrames.EVIL_TURRET_DOUBLE_CANNON_A);
                    SetupGun(GunTypes.DoubleCannon);
                    break;
                default:
                    // Returns early, so SetupGun and the munition size are skipped. Earlier gun
                    // stats remain, while the frame list, origin X and radius have already been
                    // reset.
                    return;
            }

            // Must come after SetupGun, which chooses m_MunitionFrame. For Blade, TheButcher and
            // Flamethrower, this reads whatever munition frame was left from before, initially
            // TANK_MUNITION_1.
            m_nMunitionSizeX = theSprite.GetFrameWidth((int)m_MunitionFrame);
            m_nMunitionSizeY = theSprite.GetFrameHeight((int)m_MunitionFrame);
        }
    }
}
