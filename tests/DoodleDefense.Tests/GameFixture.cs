using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Graphics.Animation;
using Graphics.Display.Buttons;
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
                // the first title asks a player with no account to log in: skip, as a player does
                Play.Frames(90);
                if (Play.Screen == "USER")
                {
                    Play.Tap(720, 420);
                    Play.Until("TITLE");
                    Play.Frames(30);
                }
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

        /// <summary>Taps the active screen's button of that ID.</summary>
        public static void Tap(string buttonID)
        {
            List<AnimatedEntity> components = (List<AnimatedEntity>)typeof(Graphics.ScreenManager.Screen)
                .GetField("ScreenComponents", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ScreenManager.activeScreen);
            Point center = components.OfType<Button>().First(b => b.ID == buttonID && b.Visible).boundingBox.Center;
            Tap(center.X, center.Y);
        }

        /// <summary>From the title: Play, the level's button, Accept, and the level begins.</summary>
        public static void StartLevel(string levelID)
        {
            Tap("INGAME");
            Until("SELECTION");
            Frames(60);
            Tap(levelID);
            Until("LEVELCONFIRMATION");
            Frames(60);
            Tap("Accept");
            Until("INGAME", 3000);
            Frames(60);
        }

        /// <summary>The phone's Back key, held for a frame: the Back button of the device's (virtual) game pad.</summary>
        public static void Back()
        {
            SetBackKey(1);
            Frames(1);
            SetBackKey(0);
        }

        static void SetBackKey(byte down)
        {
            SDL_JoystickSetVirtualButton(SDL_JoystickFromInstanceID(0), 4, down);
            SDL_GameControllerUpdate();
        }

        [DllImport("libSDL2-2.0.so.0")] static extern IntPtr SDL_JoystickFromInstanceID(int id);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport("libSDL2-2.0.so.0")] static extern void SDL_GameControllerUpdate();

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
