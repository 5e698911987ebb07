/*
 * Checks the game library's helpers, mostly without a running game: angle and vector maths,
 * rotated rectangle collision, sprite frame lookup, the particle engine's life cycle, name
 * generation and the profile log. The GameUtils assertions all use degrees, with 0 pointing toward
 * negative Y and angles growing clockwise. The window test is the one that starts a GameRunner,
 * only to get a graphics device. It draws into an off-screen target and reads the pixels back.
 */
using System.Collections.Generic;
using System.Linq;
using GameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace BrasaNia.Tests
{
    public class GameUtilsTests
    {
        [Fact]
        public void AnglesStartUpAndGrowClockwise()
        {
            // 0 degrees points to negative Y, 90 to positive X and 270 to negative X. Moving 10 at
            // 180 degrees from (5,5) lands on (5,15), so 180 points toward positive Y.
            Assert.Equal(0f, GameUtils.CalculateAngle(Vector2.Zero, new Vector2(0, -10)), 3);
            Assert.Equal(90f, GameUtils.CalculateAngle(Vector2.Zero, new Vector2(10, 0)), 3);
            Assert.Equal(270f, GameUtils.CalculateAngle(Vector2.Zero, new Vector2(-10, 0)), 3);
            Vector2 p = GameUtils.CalculateNewPosition(new Vector2(5, 5), 180f, 10f);
            Assert.Equal(5f, p.X, 3);
            Assert.Equal(15f, p.Y, 3);
        }

        [Fact]
        public void AnglesWrapAroundTheShortWay()
        {
            // NormalizeAngle changes the value in place: -90 becomes 270 and 720 becomes 0.
            float a = -90f;
            GameUtils.NormalizeAngle(ref a);
            Assert.Equal(270f, a);
            a = 720f;
            GameUtils.NormalizeAngle(ref a);
            Assert.Equal(0f, a);

            // The difference is signed and takes the short way round. From 350 to 10 is +20, and
            // from 10 to 350 is -20.
            Assert.Equal(20f, GameUtils.CalculateAngleDiffInDegrees(350f, 10f), 3);
            Assert.Equal(-20f, GameUtils.CalculateAngleDiffInDegrees(10f, 350f), 3);
            // the result keeps the direction of the turn rather than wrapping
            Assert.Equal(361f, GameUtils.CalculateMoveAngleTowardsOtherAngle(359f, 1f, 5f), 3);
            // From 0 toward 270 the short way is counterclockwise, so a step of 5 gives -5, not
            // 355. When the target is within one step, as 93 is from 90 with a step of 5, the
            // target itself comes back.
            Assert.Equal(-5f, GameUtils.CalculateMoveAngleTowardsOtherAngle(0f, 270f, 5f), 3);
            Assert.Equal(93f, GameUtils.CalculateMoveAngleTowardsOtherAngle(90f, 93f, 5f), 3);
        }

        [Fact]
        public void VectorSumAddsSpeedsAlongTheirAngles()
        {
            // Two speeds along the same 90 degree angle add to 7. Then 3 along 0 and 4 along 90
            // give 5 by Pythagoras, at about 53.13 degrees, which is atan(4/3) measured clockwise
            // from up.
            float angle = 0, speed = 0;
            GameUtils.CalculateVectorSum(90f, 2f, 90f, 5f, ref angle, ref speed);
            Assert.Equal(90f, angle, 3);
            Assert.Equal(7f, speed, 3);
            GameUtils.CalculateVectorSum(0f, 3f, 90f, 4f, ref angle, ref speed);
            Assert.Equal(5f, speed, 3);
            Assert.InRange(angle, 53f, 54f);
        }

        [Fact]
        public void CollisionsBounceAlongTheLineBetweenCentres()
        {
            // equal masses, full restitution, head on: the velocities swap
            float v1x = 2, v1y = 1, v2x = 0, v2y = 0;
            // The centres at (0,0) and (10,0) put the line of impact along X. So only the X parts
            // of the velocities swap, and the Y part of 1 is untouched.
            GameUtils.CalculateCollisionVelocities(10, 10, 1f, 0, 0, 10, 0, ref v1x, ref v1y, ref v2x, ref v2y);
            Assert.Equal(0f, v1x, 3);
            Assert.Equal(2f, v2x, 3);
            Assert.Equal(1f, v1y, 3); // the sideways part stays
            Assert.Equal(0f, v2y, 3);

            // momentum is kept whatever the masses and restitution
            v1x = 3; v1y = 0; v2x = -1; v2y = 0;
            // Masses 300 and 100 with restitution 0.5: total X momentum, 300·3 + 100·-1 = 800,
            // must be the same afterwards. The lighter body must also end faster along X than the
            // heavy one, so the two separate.
            GameUtils.CalculateCollisionVelocities(300, 100, .5f, 0, 0, 10, 0, ref v1x, ref v1y, ref v2x, ref v2y);
            Assert.Equal(300 * 3 + 100 * -1, 300 * v1x + 100 * v2x, 2);
            Assert.True(v2x > v1x);
        }

        [Fact]
        public void MovingAwayMeansTheDistanceGrows()
        {
            // With the other point at (10,0), a leftward velocity counts as moving away. A
            // rightward one does not, and neither does a zero velocity, since the distance does
            // not grow.
            Assert.True(GameUtils.IsMovingAwayFrom(0, 0, -1, 0, 10, 0));
            Assert.False(GameUtils.IsMovingAwayFrom(0, 0, 1, 0, 10, 0));
            Assert.False(GameUtils.IsMovingAwayFrom(0, 0, 0, 0, 10, 0));
        }
    }

    public class RectCollisionTests
    {
        [Fact]
        public void TouchingAndOverlappingRectanglesCollide()
        {
            // Each rectangle gets its own rotation origin, given relative to its corner. A shared
            // edge at X 10 counts as a hit, while a one-pixel gap at X 11 does not.
            Rectangle a = new Rectangle(0, 0, 10, 10);
            Assert.True(RectCollision.Check(a, new Vector2(5, 5), 0, new Rectangle(10, 0, 10, 10), new Vector2(5, 5), 0));
            Assert.True(RectCollision.Check(a, new Vector2(5, 5), 0, new Rectangle(5, 5, 10, 10), new Vector2(5, 5), 0));
            Assert.False(RectCollision.Check(a, new Vector2(5, 5), 0, new Rectangle(11, 0, 10, 10), new Vector2(5, 5), 0));
        }

        [Fact]
        public void RotationDecidesWhenTheBoundingBoxesOverlap()
        {
            Rectangle a = new Rectangle(0, 0, 10, 10);
            // a square turned 45 degrees about its centre: its corner reaches into A's bounding
            // box, but its edge passes beside A's corner
            Rectangle b = new Rectangle(12, 12, 10, 10);
            Assert.False(RectCollision.Check(a, new Vector2(5, 5), 0, b, new Vector2(5, 5), MathHelper.PiOver4));
            // a long bar beside A, turned a quarter turn back about its lower end, swings onto A
            Rectangle bar = new Rectangle(15, -30, 4, 30);
            // Unrotated, the bar stands five pixels to the right of A's right edge and misses.
            // Turned -90 degrees about (2,30), it points toward negative X across A's top edge.
            Assert.False(RectCollision.Check(a, new Vector2(5, 5), 0, bar, new Vector2(2, 30), 0));
            Assert.True(RectCollision.Check(a, new Vector2(5, 5), 0, bar, new Vector2(2, 30), -MathHelper.PiOver2));
        }
    }

    public class SpriteAndWindowTests
    {
        [Fact]
        public void FrameLookupsFallBackToTheFirstFrameOrNone()
        {
            // GetFrameDims with an index past the end falls back to the first frame; here index 5
            // is asked of a one-frame sprite. With no frames at all, it returns Rectangle.Empty.
            Sprite sprite = new Sprite();
            sprite.AddFrame(3, 4, 10, 20);
            Assert.Equal(new Rectangle(3, 4, 10, 20), sprite.GetFrameDims(5));
            sprite.ClearFrames();
            Assert.Equal(Rectangle.Empty, sprite.GetFrameDims(0));
        }

        [Fact]
        public void AWindowWithNoSpriteShowsAGrayBox()
        {
            using (GameRunner run = new GameRunner())
            {
                GraphicsDevice device = run.Game.GraphicsDevice;
                // A window with no sprite is drawn at (2,2) into a 50 by 50 target cleared to
                // black. Pixel (10,10) lies inside its box and must be light gray; pixel (45,45)
                // lies outside it and stays black.
                InfoWindow window = new InfoWindow(run.Game);
                window.SetPosition(2, 2);
                window.Show();
                RenderTarget2D target = new RenderTarget2D(device, 50, 50);
                SpriteBatch sb = new SpriteBatch(device);
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                sb.Begin();
                window.Draw(sb);
                sb.End();
                device.SetRenderTarget(null);
                Color[] pixels = new Color[50 * 50];
                target.GetData(pixels);
                Assert.Equal(Color.LightGray, pixels[10 * 50 + 10]);
                Assert.Equal(Color.Black, pixels[45 * 50 + 45]); // 40 by 40
            }
        }
    }

    public class ParticleEngineTests
    {
        [Fact]
        public void ParticlesLiveForTheirTimeToLive()
        {
            // One null texture is enough, because Update only counts and ages particles here. With
            // the time to live fixed at 3, the first Update leaves two particles. Once
            // GenerationInterval is 0, no new ones are made: the next Update still shows two, and
            // the one after shows none.
            ParticleEngine engine = new ParticleEngine(new List<Texture2D> { null }, new Vector2(50, 50));
            engine.TimeToLiveBase = 3;
            engine.TimeToLiveVariable = 0;
            engine.Update();
            Assert.Equal(2, engine.ParticleCount);

            engine.GenerationInterval = 0;
            engine.Update();
            Assert.Equal(2, engine.ParticleCount);
            engine.Update();
            Assert.Equal(0, engine.ParticleCount);
        }
    }

    public class NameAndLogTests
    {
        [Fact]
        public void NamesHaveThePromisedShapes()
        {
            // Names are random, so 200 rounds make a rare bad shape likely to show up. Every name
            // starts upper case, and male names are at least three letters long and never end in a
            // vowel or y.
            for (int i = 0; i < 200; i++)
            {
                string male = NameGenerator.GenerateFantasyName(false);
                string female = NameGenerator.GenerateFantasyName(true);
                Assert.True(char.IsUpper(male[0]) && char.IsUpper(female[0]), male + " " + female);
                Assert.DoesNotContain(male[male.Length - 1], "aeiouy");
                Assert.True(male.Length >= 3, male);
                Assert.True(char.IsUpper(NameGenerator.GenerateProvinceName()[0]));
                Assert.True(char.IsUpper(NameGenerator.GenerateKingdomName()[0]));
            }
        }

        [Fact]
        public void FirstProfileCallWritesTheStartLine()
        {
            // Resetting LastMilliseconds makes the next Profile call write only the start line and
            // drop its own label. The following call adds a second line holding its label followed
            // by a space.
            InfoLogger.LastMilliseconds = 0;
            InfoLogger.Profile("dropped");
            Assert.StartsWith("Started (", InfoLogger.ProfileText);
            Assert.DoesNotContain("dropped", InfoLogger.ProfileText);
            InfoLogger.Profile("step");
            Assert.Contains("step ", InfoLogger.ProfileText);
            Assert.Equal(2, InfoLogger.ProfileText.Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Length);
        }
    }
}
