/*
 * A projectile sprite that takes its settings from the turret that fired it and its start point
 * and motion from the object that created it. The constructor copies the turret's explosion scale
 * and speed values, timer, damage and size. It places the munition at the creator's firing
 * position for that turret. Player shots get a faster muzzle velocity, while enemy shots get a
 * scaled timer instead. The creator's own velocity is then vector-summed with the turret's angle
 * and muzzle speed to give the trajectory angle and speed. Only TrajectoryAngle and Timer can be
 * changed later.
 */
using Microsoft.Xna.Framework;
using GameLibrary;

namespace BrasaNia
{
	public class Munition : SpriteObj
	{
		/// <summary>
		/// ID of the creating object, taken from Creator.ID and exposed read-only through
		/// FiredById.
		/// </summary>
		private int m_FiredById;
		private float m_fTrajectoryAngle, m_fTimer;
		/// <summary>
		/// These defaults are always overwritten from the firing turret in the constructor.
		/// </summary>
		private float m_fExplosionHitScaleFactor = 1, m_fExplosionHitSpeed = 0.3f,
			m_fExplosionMissScaleFactor = 0.33333f, m_fExplosionMissSpeed = 0.9f;
		private Vector2 m_StartPosition = Vector2.Zero;
		private int m_nDamage = 50;

		public Munition(SpriteObj Creator, Turret FiringTurret, Sprite sprite)
			: base(FiringTurret.MunitionObjType, sprite, -1)
		{
			m_FiredById = Creator.ID;
			// Fills m_StartPosition through ref. It must run before Position is assigned, because
			// Position is copied from it.
			Creator.GetTurretFiringPosition(ref m_StartPosition, FiringTurret);
			Position = m_StartPosition;
			m_fExplosionHitScaleFactor = FiringTurret.ExplosionHitScaleFactor;
			m_fExplosionHitSpeed = FiringTurret.ExplosionHitSpeed;
			m_fExplosionMissScaleFactor = FiringTurret.ExplosionMissScaleFactor;
			m_fExplosionMissSpeed = FiringTurret.ExplosionMissSpeed;
			// Set before the player/enemy branch so that the enemy multiplier scales the turret's
			// timer value.
			Timer = FiringTurret.MunitionTimer;
			m_nDamage = FiringTurret.Damage;


			SetSize(FiringTurret.MunitionSizeX, FiringTurret.MunitionSizeY);

			// fResultantSpeed is initialised because C# requires a ref argument to be definitely
			// assigned before the call.
			float fResultantSpeed = 0.0f, fMunitionVelocity = FiringTurret.MunitionVelocity;
			//if the player created this munition, increase the velocity
			if (Creator.PlayerControlled)
			{
				fMunitionVelocity *= GameConstants.PlayerMunitionVelocityMultiplier;
			}
			else
				Timer *= GameConstants.EnemyMunitionTimerMultiplier;

			// Adds the creator's velocity vector to the muzzle vector, so the shot inherits the
			// shooter's motion. The angle goes into m_fTrajectoryAngle and the speed into
			// VelocitySpeed.
			GameUtils.CalculateVectorSum(Creator.VelocityAngle, Creator.VelocitySpeed, FiringTurret.Angle,fMunitionVelocity, ref m_fTrajectoryAngle, ref fResultantSpeed);
			VelocitySpeed = fResultantSpeed;

		}
		public int FiredById
		{
			get { return m_FiredById; }
		}
		public float ExplosionHitScaleFactor
		{
			get { return m_fExplosionHitScaleFactor; }
		}
		public float ExplosionHitSpeed
		{
			get { return m_fExplosionHitSpeed; }
		}
		public float ExplosionMissScaleFactor
		{
			get { return m_fExplosionMissScaleFactor; }
		}
		public float ExplosionMissSpeed
		{
			get { return m_fExplosionMissSpeed; }
		}
		public Vector2 StartPosition
		{
			get { return m_StartPosition; }
		}
		public float TrajectoryAngle
		{
			get { return m_fTrajectoryAngle; }
			set { m_fTrajectoryAngle = value; }
		}
		public float Timer
		{
			get { return m_fTimer; }
			set { m_fTimer = value; }
		}
		public int Damage
		{
			get { return m_nDamage; }
		}
	}
}
