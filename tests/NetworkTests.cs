/*
 * Tests the TCP Connection class over loopback, first on its own and then with a game acting as
 * host or as joining client. A message is a string whose first character is a MsgCodes value,
 * followed by space-separated fields. The tests only see received messages in a callback list
 * after pumping ProcessMessages, so every wait pumps it, along with game frames where a game is
 * involved, until a condition holds or five seconds pass. The three tests use different ports: the
 * default one plus one, the default one, and the default one plus two.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using Xunit;

namespace BrasaNia.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// A disconnect reaches the message callback as a message made of the DISCONNECT code
        /// alone.
        /// </summary>
        private static readonly string Disconnect = ((char)MsgCodes.DISCONNECT).ToString();

        /// <summary>
        /// Until polls done, pumping and sleeping 5 ms between tries for up to 5 seconds. It then
        /// checks done once more, so a condition met by the last pump still counts.
        /// </summary>
        private static bool Until(Func<bool> done, Action pump)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 5000)
            {
                pump();
                Thread.Sleep(5);
            }
            return done();
        }

        /// <summary>
        /// Builds a message the way the game reads one: the code character, then each part after a
        /// space. For example, TURRET_ANGLE with 45 becomes the code followed by " 45".
        /// </summary>
        private static string Msg(MsgCodes code, params object[] parts)
        {
            return (char)code + string.Concat(parts.Select(p => " " + p));
        }

        [Fact]
        public void HostAndClientExchangeFramedMessagesAndADroppedPeerDisconnects()
        {
            IPEndPoint end = new IPEndPoint(IPAddress.Loopback, Connection.DEFAULT_TCP_PORT + 1);
            List<string> atHost = new List<string>(), atClient = new List<string>(), status = new List<string>();
            Connection host = new Connection(Connection.Purposes.TcpServer, atHost.Add, status.Add, end);
            // The pause gives the server time to start listening before the client connects.
            Thread.Sleep(100);
            Connection client = new Connection(Connection.Purposes.TcpClient, atClient.Add, status.Add, end);
            Action pump = () => { host.ProcessMessages(); client.ProcessMessages(); };

            Assert.True(Until(() => atHost.Count == 1, pump), "the client greets the host");
            Assert.Equal(((char)MsgCodes.HELLO).ToString(), atHost[0]);

            // A 100000-character payload must arrive as one whole callback entry, while the host's
            // two short messages must reach the client in the order they were sent.
            string big = new string('x', 100000);
            host.SendData(MsgCodes.WELCOME);
            host.SendData("a b");
            client.SendData(big);
            Assert.True(Until(() => atClient.Count == 2 && atHost.Count == 2, pump));
            Assert.Equal(new[] { ((char)MsgCodes.WELCOME).ToString(), "a b" }, atClient);
            Assert.Equal(big, atHost[1]);

            host.Stop();
            Assert.True(Until(() => atClient.Contains(Disconnect), pump), "the host going away");
            client.Stop();

            // With the host stopped, a new client on the same port finds nobody. It must still
            // post DISCONNECT to its message list and a status line starting with "Join ".
            List<string> refused = new List<string>();
            Connection nobody = new Connection(Connection.Purposes.TcpClient, refused.Add, status.Add, end);
            Assert.True(Until(() => refused.Contains(Disconnect), nobody.ProcessMessages), "a join with no host");
            Assert.Contains(status, s => s.StartsWith("Join "));
        }

        [Fact]
        public void AClientJoiningAHostingGameGetsItsUnitAndLosesItOnLeaving()
        {
            using (GameRunner run = new GameRunner())
            {
                Game1 game = run.Game;
                // The game hosts on the default port. The test's client must first get WELCOME,
                // then a YOUR_UNIT_ID naming a new battle tank, and the game must then list two
                // players.
                Assert.True(game.Host());
                Thread.Sleep(100);
                List<string> got = new List<string>();
                Connection client = new Connection(Connection.Purposes.TcpClient, got.Add, s => { },
                    new IPEndPoint(IPAddress.Loopback, Connection.DEFAULT_TCP_PORT));
                Action pump = () => { run.Frames(1); client.ProcessMessages(); };
                try
                {
                    Assert.True(Until(() => got.Any(m => m[0] == (char)MsgCodes.YOUR_UNIT_ID), pump));
                    Assert.Equal((char)MsgCodes.WELCOME, got[0][0]);
                    int unitId = int.Parse(got.First(m => m[0] == (char)MsgCodes.YOUR_UNIT_ID).Split(' ')[1]);
                    SpriteObj unit = game.GetSpriteObjByID(unitId);
                    Assert.Equal(ObjTypes.BattleTank, unit.ObjType);
                    Assert.Equal(2, game.PlayerList.Count);

                    // the timed updates go out from the game's frames, never between them
                    Thread.Sleep(200);
                    client.ProcessMessages();
                    int count = got.Count;
                    Thread.Sleep(300);
                    client.ProcessMessages();
                    Assert.Equal(count, got.Count);
                    Assert.True(Until(() => got.Count > count, pump), "updates resume with the frames");

                    // the client's keys and turret drive its unit on the host
                    client.SendData(MsgCodes.UP_PRESSED);
                    client.SendData(Msg(MsgCodes.TURRET_ANGLE, 45));
                    // The wait ends only when both messages have taken effect on the host's copy
                    // of the unit: IncreaseSpeed is set and the main gun angle is exactly 45.
                    Assert.True(Until(() => unit.CmdState.IncreaseSpeed && unit.MainGun.Angle == 45f, pump));

                    client.Stop();
                    // Stopping the client must, within the wait, remove both its unit and its
                    // player from the host game.
                    Assert.True(Until(() => game.GetSpriteObjByID(unitId) == null, pump), "the unit goes with the client");
                    Assert.Single(game.PlayerList);
                }
                finally
                {
                    // Stop is called again here so a failing assert still closes the client, and
                    // the game's own connection is stopped too.
                    client.Stop();
                    game.tcpConnection.Stop();
                }
            }
        }

        [Fact]
        public void JoiningReceivesTheWorldAndTheHostLeavingRestoresTheButtons()
        {
            IPEndPoint end = new IPEndPoint(IPAddress.Loopback, Connection.DEFAULT_TCP_PORT + 2);
            List<string> atHost = new List<string>();
            // The test plays the host by hand, sending raw messages to a game that joins it.
            Connection host = new Connection(Connection.Purposes.TcpServer, atHost.Add, s => { }, end);
            using (GameRunner run = new GameRunner())
            {
                Game1 game = run.Game;
                Thread.Sleep(100);
                // Right after joining, the world is empty and no button is visible.
                Assert.True(game.Join(end));
                Assert.Empty(game.DrawingList);
                Assert.DoesNotContain(game.ButtonList, b => b.Visible);
                Action pump = () => { run.Frames(1); host.ProcessMessages(); };
                Assert.True(Until(() => atHost.Count > 0, pump));

                host.SendData(MsgCodes.WELCOME);
                // Each UPDATE_OBJ carries an ID and an object type, followed by three more
                // numbers. YOUR_UNIT_ID 7 107 then makes object 7 the player's unit, with faction
                // 107.
                host.SendData(Msg(MsgCodes.UPDATE_OBJ, 7, (int)ObjTypes.BattleTank, 200, 0, 1000));
                host.SendData(Msg(MsgCodes.UPDATE_OBJ, 8, (int)ObjTypes.FatBottom, -100, -100, 150));
                host.SendData(Msg(MsgCodes.UPDATE_OBJ, 9, (int)ObjTypes.HoverTank, 100, 100, 500));
                host.SendData(Msg(MsgCodes.YOUR_UNIT_ID, 7, 107));
                Assert.True(Until(() => game.thisPlayer.Selected != null, pump));
                Assert.Equal(7, game.thisPlayer.Selected.ID);
                Assert.Equal(107, game.thisPlayer.Selected.Faction);
                Assert.Equal("Joined", game.strDebugStrings[0]);
                Assert.Equal(3, game.DrawingList.Count);
                Assert.NotEqual(0, game.GetSpriteObjByID(9).SizeX); // the host's hover tank can be hit

                // A PING_REQUEST with no fields must be answered with a message starting with the
                // PING code.
                host.SendData(Msg(MsgCodes.PING_REQUEST));
                Assert.True(Until(() => atHost.Any(m => m[0] == (char)MsgCodes.PING), pump), "the client answers a ping");

                // When the host stops, the game must set its connection to null, show
                // "Disconnected", and make every button visible again.
                host.Stop();
                Assert.True(Until(() => game.tcpConnection == null, pump));
                Assert.Equal("Disconnected", game.strDebugStrings[0]);
                Assert.All(game.ButtonList, b => Assert.True(b.Visible));
            }
        }
    }
}
