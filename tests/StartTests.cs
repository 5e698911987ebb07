/*
 * Checks the world a new GameRunner starts with: a HoverTank is selected, faction 1 objects,
 * fences and XBeams have fixed counts, five songs are loaded and playing, and three buttons are
 * visible.
 */
using System.Linq;
using Xunit;

namespace BrasaNia.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartSpawnsTheWorld()
        {
            using (GameRunner run = new GameRunner())
            {
                Game1 game = run.Game;
                Assert.Equal(ObjTypes.HoverTank, game.thisPlayer.Selected.ObjType);
                Assert.Equal(15, game.DrawingList.Count(o => o.Faction == 1));
                Assert.Equal(3, game.DrawingList.Count(o => o.ObjType == ObjTypes.Fence));
                Assert.Equal(20, game.DrawingList.Count(o => o.ObjType == ObjTypes.XBeam));
                Assert.Equal(5, game.SongList.Count);
                Assert.Equal(Microsoft.Xna.Framework.Media.MediaState.Playing, Microsoft.Xna.Framework.Media.MediaPlayer.State);
                // The queued active song must come from the game's own SongList.
                Assert.Contains(Microsoft.Xna.Framework.Media.MediaPlayer.Queue.ActiveSong, game.SongList);
                Assert.Equal(3, game.ButtonList.Count(b => b.Visible));
            }
        }
    }
}
