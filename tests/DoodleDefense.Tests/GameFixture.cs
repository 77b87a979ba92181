using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Graphics.InputManager;
using Graphics.ScreenManager;
using Doodle_Defense;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DoodleDefense.Tests
{
    /// <summary>
    /// The game, started once per test run as its users start it (the launcher's Main, which has the activity run
    /// OnCreate, which builds Game1 and runs it) until the title screen is up; then the game's own thread runs the tests.
    /// </summary>
    public sealed class GameFixture
    {
        public readonly List<string> ScreensAtStart = new List<string>();
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        public GameFixture()
        {
            string home = Path.Combine(Path.GetTempPath(), "dd-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);

            ManualResetEventSlim started = new ManualResetEventSlim();
            Thread gameThread = new Thread(() =>
            {
                new Thread(WatchStart) { IsBackground = true }.Start();
                var main = typeof(Game1).Assembly.EntryPoint;
                main.Invoke(null, main.GetParameters().Length == 0 ? null : new object[] { new string[0] });
                started.Set();
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            gameThread.IsBackground = true;
            gameThread.Start();
            if (!started.Wait(TimeSpan.FromSeconds(60)))
            {
                throw new TimeoutException("the game did not reach the title screen; screens: " + string.Join(",", ScreensAtStart));
            }
        }

        // notes each screen the start goes through, and closes the game's window once the title is up
        void WatchStart()
        {
            while (true)
            {
                string name = ScreenManager.activeScreen?.name;
                if (name != null && (ScreensAtStart.Count == 0 || ScreensAtStart[^1] != name))
                {
                    ScreensAtStart.Add(name);
                }
                if (name == "TITLE")
                {
                    Game1._instance.Exit();
                    return;
                }
                Thread.Sleep(2);
            }
        }

        /// <summary>Runs a test's body on the game's thread.</summary>
        public void Run(Action body)
        {
            ExceptionDispatchInfo error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            work.Add(() =>
            {
                try { body(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                done.Set();
            });
            done.Wait();
            error?.Throw();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    /// <summary>A player's hand on the running game: frames go through the screen manager as Game1.Update sends them.</summary>
    public static class Play
    {
        static readonly GameTime frameTime = new GameTime(TimeSpan.Zero, TimeSpan.FromTicks(333333));

        public static string Screen => ScreenManager.activeScreen.name;

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                InputManager.ResetInputInfo();
                ScreenManager.Update(frameTime);
            }
        }

        /// <summary>Steps frames until the named screen is active; false if it never comes.</summary>
        public static bool Until(string screen, int maxFrames = 900)
        {
            for (int i = 0; i < maxFrames && Screen != screen; i++)
            {
                Frames(1);
            }
            return Screen == screen;
        }

        public static void Tap(int x, int y)
        {
            Touch(x, y, true);
            Touch(x, y, false);
        }

        static void Touch(int x, int y, bool down)
        {
            InputManager.touchLocation = new Point(x, y);
            InputManager.IsPressed = down;
            InputManager.IsReleased = !down;
            InputManager.InputResolved = false;
            ScreenManager.Update(frameTime);
        }
    }
}
