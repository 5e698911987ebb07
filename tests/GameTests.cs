/*
 * Drives the real game through a GameRunner and checks driving, weapons, AI, collision and damage
 * by setting a unit's command flags, stepping frames and reading the unit's state back. Each test
 * builds its own runner, which runs three frames on creation and, at the end of its using block,
 * disposes the game and resets MonoGame's sound state. The assembly turns off parallel test
 * collections, so these games never run side by side. Most tests call Keep first, so only the
 * player's unit and any chosen targets stay in the drawing and moving lists, and no other unit, AI
 * or munition can disturb the numbers being checked.
 */
using System.Linq;
using GameLibrary;
using Microsoft.Xna.Framework;
using Xunit;

namespace BrasaNia.Tests
{
    public class DriveTests
    {
        [Fact]
        public void HoverTankThrustsBrakesAndTheCameraFollows()
        {
            using (GameRunner run = new GameRunner())
            {
                // The player's selected unit at start. Keep always spares it, so it stays in the
                // world while everything else is cleared.
                SpriteObj tank = run.Game.thisPlayer.Selected;
                run.Keep();
                // Twenty frames of IncreaseSpeed must carry the unit more than 10 units toward
                // negative Y, and the camera's viewing position must equal the unit's centre
                // exactly, not just come near it.
                tank.CmdState.IncreaseSpeed = true;
                run.Frames(20);
                Assert.True(tank.Y < -10, "moved up: " + tank.Y);
                Assert.Equal(tank.CenterPosition, run.Game.thisPlayer.ViewingPosition);

                // Thrust is released before braking. After 40 braking frames the speed must be
                // exactly zero, so braking has to clamp the speed at zero rather than let it creep
                // toward it.
                tank.CmdState.IncreaseSpeed = false;
                tank.CmdState.Brake = true;
                run.Frames(40);
                Assert.Equal(0f, tank.VelocitySpeed);
            }
        }

        [Fact]
        public void TrackedTurnsAtStandstillWheeledDoesNot()
        {
            using (GameRunner run = new GameRunner())
            {
                // The unit is changed through the command line, typed character by character with
                // Enter, the same way window keys reach it. After that, the player's Selected
                // points at the new unit, so it is read again after each switch.
                run.Keep();
                run.Command("switch tank");
                SpriteObj tank = run.Game.thisPlayer.Selected;
                Assert.Equal(ObjTypes.BattleTank, tank.ObjType);
                // A tracked battle tank with no speed must still turn within five frames under
                // RotateRight alone.
                tank.CmdState.RotateRight = true;
                run.Frames(5);
                Assert.NotEqual(0f, tank.RotationAngle);

                run.Command("switch jeep");
                SpriteObj jeep = run.Game.thisPlayer.Selected;
                Assert.Equal(ObjTypes.Jeep, jeep.ObjType);
                // Speed and velocity are both zeroed so the jeep is truly at rest. Its angle must
                // then stay unchanged under RotateRight, and change only once IncreaseSpeed gets
                // it moving.
                jeep.VelocitySpeed = 0;
                jeep.Velocity = Vector2.Zero;
                float angle = jeep.RotationAngle;
                jeep.CmdState.RotateRight = true;
                run.Frames(5);
                Assert.Equal(angle, jeep.RotationAngle);

                jeep.CmdState.IncreaseSpeed = true;
                run.Frames(10);
                Assert.NotEqual(angle, jeep.RotationAngle);
                Assert.True(jeep.VelocitySpeed > 0);
            }
        }
    }

    public class WeaponTests
    {
        /// <summary>
        /// Places the first unit of the given type at a fixed spot and clears every other unit
        /// except it and the player's, so the test sees only those two.
        /// </summary>
        private static SpriteObj Target(GameRunner run, ObjTypes type, Vector2 position)
        {
            SpriteObj target = run.Game.DrawingList.First(o => o.ObjType == type);
            target.PlayerControlled = true; // no AI: it stands still and holds fire
            target.Position = position;
            run.Keep(target);
            return target;
        }

        [Fact]
        public void ShotsHitEnemiesFullyAndFriendsScaled()
        {
            using (GameRunner run = new GameRunner())
            {
                SpriteObj tank = run.Game.thisPlayer.Selected;
                // The barrier is put 150 units toward negative Y, the direction the driving test
                // sees this unit move, so the first shot has a target in its path.
                SpriteObj barrier = Target(run, ObjTypes.Barrier, new Vector2(0, -150));
                // FireGun is held for a single frame, so exactly one munition must exist
                // afterwards, and it must be of the first tank munition type.
                tank.CmdState.FireGun = true;
                run.Frames(1);
                tank.CmdState.FireGun = false;
                Munition shot = Assert.Single(run.Game.MunitionsList);
                Assert.Equal(ObjTypes.Tank_Munition_1, shot.ObjType);
                run.Frames(5);
                Assert.NotEqual(tank.MainGun.TurretFrame, tank.MainGun.GetTurretFrame()); // recoil frame
                // Steps at most 100 frames until the shot is gone. The barrier must then have lost
                // exactly the shot's Damage from full health, and the explosion list must not be
                // empty.
                for (int i = 0; i < 100 && run.Game.MunitionsList.Count > 0; i++)
                    run.Frames(1);
                Assert.Empty(run.Game.MunitionsList);
                Assert.Equal(barrier.MaxHealth - shot.Damage, barrier.Health);
                Assert.NotEmpty(run.Game.ExplosionList);

                // This second half skips shooting. The barrier is healed and moved to the tank's
                // faction, then DoDamage is called by reflection. With a 0.5 friendly multiplier,
                // 100 damage becomes 50.
                barrier.Health = barrier.MaxHealth;
                barrier.Faction = tank.Faction;
                run.Game.GameOptions.FriendlyDamageMultiplier = 0.5f;
                run.Call("DoDamage", barrier, tank.ID, 100);
                Assert.Equal(barrier.MaxHealth - 50, barrier.Health);
            }
        }

        [Fact]
        public void FlamethrowerEmitsParticlesAndFiresNoMunition()
        {
            using (GameRunner run = new GameRunner())
            {
                // The viper drives and fires at once. The flamethrower's particle engine must hold
                // particles, and any munitions in the list may only be machine-gun rounds, so the
                // flame adds none itself. Assert.All also passes when the list is empty.
                run.Keep();
                run.Command("switch viper");
                SpriteObj viper = run.Game.thisPlayer.Selected;
                Turret flame = viper.Guns.Single(g => g.GunType == GunTypes.Flamethrower);
                Assert.Equal(ObjTypes.ParticleGun, flame.MunitionObjType);
                viper.CmdState.FireGun = true;
                viper.CmdState.IncreaseSpeed = true;
                run.Frames(5);
                Assert.True(viper.VelocitySpeed > 0, "the viper drives");
                Assert.True(flame.MunitionParticleEngine.ParticleCount > 0);
                Assert.All(run.Game.MunitionsList, m => Assert.Equal(ObjTypes.Gun_Munition_1, m.ObjType));
            }
        }

        [Fact]
        public void BladesSpinAndFireNothing()
        {
            using (GameRunner run = new GameRunner())
            {
                // A turret platform whose main gun is a blade: five frames must change the gun's
                // angle, while no munition in the list names the platform as its firer.
                SpriteObj platform = run.Game.DrawingList.First(o => o.ObjType == ObjTypes.TurretPlatform);
                run.Keep(platform);
                Assert.Equal(GunTypes.Blade, platform.MainGun.GunType);
                float angle = platform.MainGun.Angle;
                run.Frames(5);
                Assert.NotEqual(angle, platform.MainGun.Angle);
                Assert.DoesNotContain(run.Game.MunitionsList, m => m.FiredById == platform.ID);
            }
        }
    }

    public class AiAndCollisionTests
    {
        [Fact]
        public void EnemiesAimAtAndDriveTowardThePlayer()
        {
            using (GameRunner run = new GameRunner())
            {
                SpriteObj tank = run.Game.thisPlayer.Selected;
                // The flak-armed FatBottom is placed 400 units to the right. The tank's health is
                // raised to a million so that enemy fire cannot end the test during the 30 frames.
                SpriteObj fatBottom = run.Game.DrawingList.First(o => o.ObjType == ObjTypes.FatBottom && o.MainGun.GunType == GunTypes.FlakGun);
                fatBottom.Position = new Vector2(400, 0);
                run.Keep(fatBottom);
                tank.MaxHealth = tank.Health = 1000000;
                // Aim gives, in degrees, how far the turret angle is from the angle to the tank's
                // centre. After 30 frames it must have shrunk or be under two degrees, the AI's
                // current waypoint must be a Target one, and the distance between centres must
                // have fallen.
                float Aim() => System.Math.Abs(GameUtils.CalculateAngleDiffInDegrees(fatBottom.MainGun.Angle,
                    GameUtils.CalculateAngle(fatBottom.MainGun.Position, tank.CenterPosition)));
                float aimBefore = Aim();
                float distance = GameUtils.CalculateDistance(fatBottom.CenterPosition, tank.CenterPosition);
                run.Frames(30);
                Assert.True(Aim() < aimBefore || Aim() < 2f, "turret turns toward the player");
                Assert.Equal(WaypointTypes.Target, fatBottom.AI.GetCurrentWaypointType());
                Assert.True(GameUtils.CalculateDistance(fatBottom.CenterPosition, tank.CenterPosition) < distance);
            }
        }

        [Fact]
        public void UnitsThatCollideBounceAndTheAiBacksOff()
        {
            using (GameRunner run = new GameRunner())
            {
                SpriteObj tank = run.Game.thisPlayer.Selected;
                // The ArmorPup is set 80 units below the origin, facing up, and given a waypoint
                // at Y -500, beyond the tank. Both units get a million health so the impact kills
                // neither.
                SpriteObj crawler = run.Game.DrawingList.First(o => o.ObjType == ObjTypes.ArmorPup);
                crawler.Position = new Vector2(0, 80);
                crawler.RotationAngle = 0;
                run.Keep(crawler);
                tank.MaxHealth = tank.Health = 1000000;
                crawler.MaxHealth = crawler.Health = 1000000;
                crawler.AI.AddWaypoint(new Vector2(crawler.CenterPosition.X, -500));
                // Steps at most 40 frames until the crawler's AI switches to a collision-avoidance
                // waypoint. That waypoint must be a reversing one, the tank must have gained speed
                // and be sliding, and the two rotated rectangles must no longer overlap.
                for (int i = 0; i < 40 && crawler.AI.GetCurrentWaypointType() != WaypointTypes.CollisionAvoidance; i++)
                    run.Frames(1);
                Assert.True(crawler.AI.CurrentWaypoint.Reverse, "backs off after hitting the tank");
                Assert.True(tank.VelocitySpeed > 0, "pushed by the impact");
                Assert.True(tank.Sliding);
                Assert.False(RectCollision.Check(new Rectangle((int)tank.X, (int)tank.Y, tank.SizeX, tank.SizeY), tank.RotationOrigin, MathHelper.ToRadians(tank.RotationAngle),
                    new Rectangle((int)crawler.X, (int)crawler.Y, crawler.SizeX, crawler.SizeY), crawler.RotationOrigin, MathHelper.ToRadians(crawler.RotationAngle)));
            }
        }
    }

    public class DamageTests
    {
        [Fact]
        public void DamageSmokesThenKillsAndTheDeathIsCounted()
        {
            using (GameRunner run = new GameRunner())
            {
                Player player = run.Game.thisPlayer;
                SpriteObj tank = player.Selected;
                SpriteObj fatBottom = run.Game.DrawingList.First(o => o.ObjType == ObjTypes.FatBottom);
                run.Keep(fatBottom);
                // Three quarters of the tank's health, dealt as damage from the FatBottom, must
                // start smoke: a positive smoke amount and generation interval at once, and smoke
                // particles after ten frames.
                run.Call("DoDamage", tank, fatBottom.ID, tank.MaxHealth * 3 / 4);
                Assert.True(tank.SmokeAmount > 0);
                Assert.True(tank.SmokeParticleEngine.GenerationInterval > 0);
                run.Frames(10);
                Assert.True(tank.SmokeParticleEngine.ParticleCount > 0);

                // A full health's worth of damage kills the tank: the player loses its selection,
                // its death count becomes 1, and the tank leaves the drawing list. The two extra
                // frames then run the game with no selected unit.
                run.Call("DoDamage", tank, fatBottom.ID, tank.MaxHealth);
                Assert.Null(player.Selected);
                Assert.Equal(1, player.Deaths);
                Assert.DoesNotContain(run.Game.DrawingList, o => o == tank);
                run.Frames(2);
            }
        }

        [Fact]
        public void SlidingSidewaysRaisesDust()
        {
            using (GameRunner run = new GameRunner())
            {
                SpriteObj tank = run.Game.thisPlayer.Selected;
                run.Keep();
                // Ten frames of this sideways thrust must switch on the dust engine and make it
                // produce particles.
                tank.CmdState.RotateRight = true; // the hover tank thrusts right while facing up
                run.Frames(10);
                Assert.True(tank.DustParticleEngine.GenerationInterval > 0);
                Assert.True(tank.DustParticleEngine.ParticleCount > 0);
            }
        }
    }
}
