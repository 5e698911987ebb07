using System;
using System.Linq;
using System.Reflection;
using BrasaNia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrasaNia.Tests
{
    /// <summary>
    /// Starts the real game for a test and steps it frame by frame.
    /// </summary>
    public sealed class GameRunner : IDisposable
    {
        public readonly Game1 Game = new Game1();

        public GameRunner()
        {
            Frames(3);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        /// <summary>
        /// Types a line into the command line the way the window's keys reach it, Enter included.
        /// </summary>
        public void Command(string line)
        {
            Game.CmdLine.Show();
            Game.CmdLine.HasFocus = true;
            foreach (char c in line + "\r")
                Game.CmdLine.ProcessCharacterInput(c);
        }

        public object Call(string method, params object[] args)
        {
            foreach (MethodInfo m in typeof(Game1).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (m.Name == method && ps.Length == args.Length
                    && ps.Select((p, i) => p.ParameterType.IsInstanceOfType(args[i])).All(fits => fits))
                    return m.Invoke(Game, args);
            }
            throw new MissingMethodException(method);
        }

        public object Field(string name)
        {
            return typeof(Game1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game);
        }

        /// <summary>
        /// Leaves only the player's unit and the given ones in the world.
        /// </summary>
        public void Keep(params SpriteObj[] others)
        {
            Game.DrawingList.RemoveAll(o => o != Game.thisPlayer.Selected && Array.IndexOf(others, o) < 0);
            Game.MovingList.RemoveAll(o => o != Game.thisPlayer.Selected && Array.IndexOf(others, o) < 0);
            Game.MunitionsList.Clear();
        }

        /// <summary>
        /// Disposing a game closes OpenAL, but MonoGame keeps marking its sound system as started
        /// and keeps the dead sound instances in static pools, so the next game of the same process
        /// would make its waves without a sound device: it is marked as not started again, and the
        /// pools are emptied.
        /// </summary>
        public void Dispose()
        {
            Game.Dispose();
            Type effect = typeof(Microsoft.Xna.Framework.Audio.SoundEffect);
            FieldInfo state = effect.GetField("_systemState", BindingFlags.Static | BindingFlags.NonPublic);
            state.SetValue(null, Enum.ToObject(state.FieldType, 0));
            Type pool = effect.Assembly.GetType("Microsoft.Xna.Framework.Audio.SoundEffectInstancePool");
            foreach (string list in new[] { "_playingInstances", "_pooledInstances" })
                ((System.Collections.IList)pool.GetField(list, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        }
    }
}
