/*
 * Runs the game through GameRunner and checks its sounds: each Sounds value except MAX_SOUNDS is
 * played at (30, 40) and checked by cue name, playing state and position. The selected unit's
 * moving sound is then tied to its speed input, and after a pause no stopped cue may remain in
 * SoundList.
 */
using System;
using System.Linq;
using GameLibrary;
using Microsoft.Xna.Framework;
using Xunit;

namespace BrasaNia.Tests
{
    public class SoundTests
    {
        [Fact]
        public void EveryCueOfTheSoundsEnumPlaysAndIsCleanedUp()
        {
            using (GameRunner run = new GameRunner())
            {
                run.Keep();
                run.Frames(1);
                foreach (Sounds name in Enum.GetValues(typeof(Sounds)).Cast<Sounds>().Where(s => s != Sounds.MAX_SOUNDS))
                {
                    run.Call("PlaySound", name, new Vector2(30, 40));
                    // The test reads the newest entry, so it relies on PlaySound appending each
                    // new sound to the end of SoundList.
                    Sound sound = run.Game.SoundList.Last();
                    Assert.Equal(name.ToString(), sound.cue.Name);
                    Assert.True(sound.cue.IsPlaying, name + " plays");
                    Assert.Equal(new Vector2(30, 40) - run.Game.thisPlayer.ViewingPosition, sound.Position); // relative to the listener
                }

                // the moving sound plays while the unit is driven and stops with it
                SpriteObj tank = run.Game.thisPlayer.Selected;
                tank.CmdState.IncreaseSpeed = true;
                run.Frames(2);
                Assert.Equal(Sounds.hover_2.ToString(), tank.MovingSound.cue.Name);
                tank.CmdState.IncreaseSpeed = false;
                run.Frames(1);
                // One frame after releasing the speed input, the cue is expected to be cleared,
                // not just stopped.
                Assert.Null(tank.MovingSound.cue);

                System.Threading.Thread.Sleep(300); // the silent wave lasts 0.1 s
                run.Frames(2);
                Assert.DoesNotContain(run.Game.SoundList, s => s.cue != null && s.cue.IsStopped);
            }
        }
    }
}
