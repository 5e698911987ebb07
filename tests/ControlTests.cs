/*
 * xUnit tests that drive a running game through GameRunner. They check press, hover and release
 * sequences on the Reset button and on a new Button, and they feed the command-line TextBox by
 * invoking GameWindow's non-public input methods, the same path real key presses take. The command
 * tests check that commands change game state, that malformed arguments change nothing, and that
 * the game keeps running after a failed join has emptied the world.
 */
using System.Linq;
using System.Reflection;
using GameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BrasaNia.Tests
{
    public class ButtonTests
    {
        [Fact]
        public void ResetFiresOnReleaseOverTheButton()
        {
            using (GameRunner run = new GameRunner())
            {
                Button reset = run.Game.GetButtonById(ControlIds.ButtonReset);
                SpriteObj oldTank = run.Game.thisPlayer.Selected;
                // The test point lies 5 pixels inside the button's top-left corner, which assumes
                // the button is larger than that.
                int x = (int)reset.Position.X + 5, y = (int)reset.Position.Y + 5;

                Assert.True(reset.CheckHovered(x, y));
                Assert.Equal(ButtonStates.Hovered, reset.State);
                Assert.True(reset.CheckLeftClicked(x, y));
                Assert.Equal(ButtonStates.LeftPressed, reset.State);
                // leaving the button while pressed cancels the press
                reset.CheckHovered(x + 500, y);
                // After the press is cancelled, releasing over the button reports nothing and
                // leaves the player's unit as it was.
                Assert.False(reset.CheckLeftReleased(x, y));
                Assert.Same(oldTank, run.Game.thisPlayer.Selected);

                reset.CheckLeftClicked(x, y);
                Assert.True(reset.CheckLeftReleased(x, y));
                Assert.Equal(ButtonStates.Released, reset.State);
                // A complete press and release replaces the player's unit with a new HoverTank.
                Assert.NotSame(oldTank, run.Game.thisPlayer.Selected);
                Assert.Equal(ObjTypes.HoverTank, run.Game.thisPlayer.Selected.ObjType);

                reset.Hide();
                // A hidden button accepts no clicks.
                Assert.False(reset.CheckLeftClicked(x, y));
            }
        }

        [Fact]
        public void RightPressAndReleaseRaiseTheirEvents()
        {
            using (GameRunner run = new GameRunner())
            {
                Sprite sprite = new Sprite();
                sprite.AddFrame(0, 0, 30, 20);
                Button button = new Button(run.Game, 99, sprite);
                button.SetPosition(100, 100);
                int pressed = 0, released = 0;
                Assert.True(button.CheckRightClicked(110, 110)); // no handler: reported, state kept
                Assert.Equal(ButtonStates.Released, button.State);

                button.OnButtonRightClickEvent += () => pressed++;
                button.OnButtonRightReleaseEvent += () => released++;
                // The 30-wide frame placed at x 100 covers x 100 to 129, so x 131 misses the
                // button.
                Assert.False(button.CheckRightClicked(131, 110));
                Assert.True(button.CheckRightClicked(110, 110));
                Assert.Equal(ButtonStates.RightPressed, button.State);
                // A left release does not end a right press.
                Assert.False(button.CheckLeftReleased(110, 110));
                Assert.True(button.CheckRightReleased(110, 110));
                Assert.Equal(1, pressed);
                Assert.Equal(1, released);
            }
        }
    }

    public class CommandLineTests
    {
        private static void Window(GameRunner run, string method, object args)
        {
            // The reflection call needs the non-public instance binding flags to reach
            // GameWindow's input methods; the same method handles both text and key events.
            typeof(GameWindow).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(run.Game.Window, new[] { args });
        }

        private static void Type(GameRunner run, string text)
        {
            foreach (char c in text)
                Window(run, "OnTextInput", new TextInputEventArgs(c));
        }

        private static void Key(GameRunner run, Keys key)
        {
            Window(run, "OnKeyDown", new InputKeyEventArgs(key));
        }

        [Fact]
        public void TabTypingEditingAndEnterRunTheCommand()
        {
            using (GameRunner run = new GameRunner())
            {
                TextBox box = run.Game.CmdLine;
                Type(run, "w");
                Assert.Equal("", box.Text); // a hidden box takes nothing
                Type(run, "\t");
                Assert.True(box.Visible && box.HasFocus);

                // The backspace removes the x, leaving "switch jeep" with the cursor at 11.
                Type(run, "switch jeepx\b");
                Assert.Equal("switch jeep", box.Text);
                // Four Lefts move the cursor to 7, before 'j'. Delete then gives "switch eep",
                // typing J makes it "switch Jeep" with the cursor at 8, and Right moves the cursor
                // to 9.
                Key(run, Keys.Left);
                Key(run, Keys.Left);
                Key(run, Keys.Left);
                Key(run, Keys.Left);
                Key(run, Keys.Delete);
                Type(run, "J");
                Key(run, Keys.Right);
                Type(run, "\u007f"); // Delete also arrives as a control character: ignored
                Assert.Equal("switch Jeep", box.Text);

                // Enter runs the command, then hides and clears the box.
                Type(run, "\r");
                Assert.False(box.Visible || box.HasFocus);
                Assert.Equal("", box.Text);
                Assert.Equal(ObjTypes.Jeep, run.Game.thisPlayer.Selected.ObjType);

                // A second Tab hides the box again.
                Type(run, "\t");
                Type(run, "\t");
                Assert.False(box.Visible);
            }
        }

        [Fact]
        public void CommandsRunAndBadInputDoesNothing()
        {
            using (GameRunner run = new GameRunner())
            {
                Game1 game = run.Game;
                SpriteObj tank = game.thisPlayer.Selected;
                // Each of these commands is empty, unknown or has a malformed argument, and none
                // of them may change the state checked below.
                run.Command("");
                run.Command("switch nothing");
                run.Command("ping soon");
                run.Command("killall one");
                run.Command("jump");
                Assert.Same(tank, game.thisPlayer.Selected);
                Assert.Equal(5000, run.Field("PingUpdateInterval"));
                Assert.Contains(game.DrawingList, o => o.Faction == 1);

                // The ping argument is in seconds, and 60 is held to 10000 milliseconds.
                run.Command("ping 3");
                Assert.Equal(3000, run.Field("PingUpdateInterval"));
                run.Command("ping 60");
                Assert.Equal(10000, run.Field("PingUpdateInterval"));

                run.Command("fps");
                // After a single fps command the frame-rate counter is off.
                Assert.Equal(false, run.Field("EnableFrameRateCounter"));

                run.Command("switch jeep"); // the player's unit is no longer the first object
                run.Command("killall 1");
                Assert.DoesNotContain(game.DrawingList, o => o.Faction == 1);
                Assert.Contains(game.DrawingList, o => o.Faction == 0);

                // killall with no faction leaves only the player's own unit.
                run.Command("killall");
                Assert.Same(game.thisPlayer.Selected, Assert.Single(game.DrawingList));

                run.Command("reset");
                Assert.NotSame(tank, game.thisPlayer.Selected);
                Assert.Contains(game.DrawingList, o => o.Faction == 1);
                // A couple of frames after reset check that the rebuilt world updates.
                run.Frames(2);
            }
        }

        [Fact]
        public void KillallAfterAFailedJoinEmptiedTheWorldLeavesTheGameRunning()
        {
            using (GameRunner run = new GameRunner())
            {
                Game1 game = run.Game;
                // Port 1 on this machine is expected to refuse the join; the loop waits up to
                // about 500 frames of 10 ms for the connection to be dropped.
                run.Command("join 127.0.0.1 1");
                for (int i = 0; i < 500 && game.tcpConnection != null; i++)
                {
                    run.Frames(1);
                    System.Threading.Thread.Sleep(10);
                }
                // The failed join reports "Disconnected" and leaves an empty world.
                Assert.Equal("Disconnected", game.strDebugStrings[0]);
                Assert.Empty(game.DrawingList);

                // killall on an empty world, followed by a frame, must not stop the game, and
                // reset must still rebuild the world.
                run.Command("killall");
                run.Frames(1);
                run.Command("reset");
                Assert.Equal(ObjTypes.HoverTank, game.thisPlayer.Selected.ObjType);
                Assert.Contains(game.DrawingList, o => o.Faction == 1);
            }
        }
    }
}
