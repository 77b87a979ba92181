using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using Android.Content;
using Android.Views.InputMethods;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GameMaterial.HighScores;
using GameMaterial.Levels;
using GameMaterial.Screens;
using Graphics.Animation;
using Graphics.Display;
using Graphics.Display.Buttons;
using Microsoft.Xna.Framework.Input.Touch;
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
            // Per-user data folders, and so the game's saves, resolve under this per-process
            // directory. XDG_DATA_HOME is cleared so it cannot point somewhere else.
            string home = Path.Combine(Path.GetTempPath(), "dd-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);

            ManualResetEventSlim started = new ManualResetEventSlim();
            Thread gameThread = new Thread(() =>
            {
                // The watcher must already be running: main.Invoke blocks inside the game's loop
                // until WatchStart calls Exit.
                new Thread(WatchStart) { IsBackground = true }.Start();
                var main = typeof(Game1).Assembly.EntryPoint;
                // The entry point may be declared with or without a string[] parameter; either
                // form gets what it expects.
                main.Invoke(null, main.GetParameters().Length == 0 ? null : new object[] { new string[0] });
                // the first title asks a player with no account to log in: skip, as a player does
                Play.Frames(90);
                if (Play.Screen == "USER")
                {
                    Play.Tap(720, 420);
                    Play.Until("TITLE");
                    Play.Frames(30);
                }
                // From here this thread owns the game. Test bodies run on it one at a time, in the
                // order Run queued them.
                started.Set();
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            gameThread.IsBackground = true;
            gameThread.Start();
            // This limit is 60 seconds of wall-clock time. The screens seen so far go into the
            // message to show how far the start got.
            if (!started.Wait(TimeSpan.FromSeconds(60)))
            {
                throw new TimeoutException("the game did not reach the title screen; screens: " + string.Join(",", ScreensAtStart));
            }
        }

        // notes each screen the start goes through, and closes the game's window once the title is up
        void WatchStart()
        {
            // Polls every 2 ms. Only a change of screen is noted, so a screen seen on many polls
            // is listed once; the Count check keeps ^1 off an empty list.
            while (true)
            {
                string name = ScreenManager.activeScreen?.name;
                if (name != null && (ScreensAtStart.Count == 0 || ScreensAtStart[^1] != name))
                {
                    ScreensAtStart.Add(name);
                }
                if (name == "TITLE")
                {
                    // Exit ends the game's own loop, so main.Invoke returns and the fixture steps
                    // frames by hand from then on.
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
            // An exception in the body is caught on the game's thread and thrown again here with
            // its original stack trace. done is set either way, so a failing body still releases
            // the caller.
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

    /// <summary>
    /// Ties GameFixture to the "Game" collection, so one game is started for every test class in
    /// it.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    /// <summary>A player's hand on the running game: frames go through the screen manager as Game1.Update sends them.</summary>
    public static class Play
    {
        /// <summary>
        /// 333333 ticks × 100 ns ≈ 33.3 ms, about 30 frames a second. Frames(60) is therefore about
        /// 2 s of game time, and Until's default 900 frames is about 30 s.
        /// </summary>
        static readonly GameTime frameTime = new GameTime(TimeSpan.Zero, TimeSpan.FromTicks(333333));

        public static string Screen => ScreenManager.activeScreen.name;

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // A frame with no touches: the finger of an earlier frame moves to the last
                // collection and is then gone. This keeps one tap from being read twice.
                SetTouches();
                InputManager.ResetInputInfo();
                // This calls ScreenManager.Update directly instead of going through the game's
                // loop, so each frame is stepped here.
                ScreenManager.Update(frameTime);
            }
        }

        /// <summary>Steps frames until the named screen is active; false if it never comes.</summary>
        public static bool Until(string screen, int maxFrames = 900)
        {
            // No frame is stepped if the screen is already active. A timeout only returns false,
            // so callers that ignore the result carry on from whatever screen is up.
            for (int i = 0; i < maxFrames && Screen != screen; i++)
            {
                Frames(1);
            }
            return Screen == screen;
        }

        public static void Tap(int x, int y)
        {
            // Two frames, each running one update: a press, then a release at the same point.
            Touch(x, y, true);
            Touch(x, y, false);
        }

        // the touches of this frame, and of the last one, as InputManager.Update keeps them
        static void SetTouches(params TouchLocation[] touches)
        {
            // Copying before replacing keeps the previous frame as "last". Called with no touches,
            // it leaves the current collection empty.
            InputManager.lastTouchCollection = InputManager.touchCollection;
            InputManager.touchCollection = new TouchCollection(touches);
        }

        /// <summary>Taps the active screen's button of that ID.</summary>
        public static void Tap(string buttonID)
        {
            // First throws if the active screen has no visible button with this ID.
            Point center = Shown.Buttons().First(b => b.ID == buttonID && b.Visible).boundingBox.Center;
            Tap(center.X, center.Y);
        }

        /// <summary>The soft keyboard, and the text field it serves (none while it is down).</summary>
        public static InputMethodManager Keyboard => (InputMethodManager)Game.Activity.GetSystemService(Context.InputMethodService);

        /// <summary>Once the soft keyboard serves a field: clears it, types the text a key at a time, then Enter.</summary>
        public static void Type(string text)
        {
            // Waits up to 400 frames for a field to be served; the NotNull assert below fails if
            // none comes.
            for (int i = 0; i < 400 && Keyboard.Served == null; i++)
            {
                Frames(1);
            }
            Android.Widget.EditText field = Keyboard.Served;
            Assert.NotNull(field);
            // One backspace per character present at the start clears the field before typing.
            for (int i = field.Text.Length; i > 0; i--)
            {
                field.Type(new TextInputEventArgs('\b', Keys.Back));
            }
            foreach (char c in text)
            {
                field.Type(new TextInputEventArgs(c));
            }
            field.Type(new TextInputEventArgs('\r', Keys.Enter));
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
            // INGAME gets up to 3000 frames, about 100 s of game time, instead of the default 900.
            Until("INGAME", 3000);
            Frames(60);
        }

        /// <summary>From a level: Back pauses it, Main Menu leaves it for the title; false if either screen never came.</summary>
        public static bool LeaveLevel()
        {
            Back();
            // Both results are taken before they are combined, so Main Menu is tapped even when
            // PAUSE never came.
            bool paused = Until("PAUSE");
            Frames(30);
            Tap("MAINMENU");
            bool left = Until("TITLE");
            Frames(60);
            return paused && left;
        }

        /// <summary>From the results: Main Menu to the level selection, Back to the title; false if either screen never came.</summary>
        public static bool LeaveResults()
        {
            Tap("MAINMENU");
            bool selection = Until("SELECTION");
            Frames(60);
            Back();
            bool title = Until("TITLE");
            Frames(60);
            return selection && title;
        }

        /// <summary>From the title: runs the body in the user screen, then skips back to the title.</summary>
        public static void InUserScreen(Action body)
        {
            Tap("USER");
            Until("USER");
            Frames(30);
            try
            {
                body();
            }
            finally
            {
                // Skip is tapped only if the body left the game on the user screen. Either way the
                // method waits for the title.
                if (Screen == "USER")
                {
                    Tap("Skip");
                }
                Until("TITLE");
                Frames(30);
            }
        }

        /// <summary>A star on level 1, as its tutorial gives, opens level 2 (KeptSaves puts the stars back).</summary>
        public static void OpenLevel2()
        {
            SCR_Selection.StarProgress.Find(l => l.ID == "1").achievedStars = 1;
            // The total is raised by hand to stay consistent with the star set above.
            LevelProgression.totalStars++;
        }

        /// <summary>The phone's Back key, held for a frame: the Back button of the device's (virtual) game pad.</summary>
        public static void Back()
        {
            SetBackKey(1);
            // The key stays down for exactly one frame, so the game sees one press.
            Frames(1);
            SetBackKey(0);
        }

        static void SetBackKey(byte down)
        {
            SDL_JoystickSetVirtualButton(SDL_JoystickFromInstanceID(0), 4, down);
            // The game pad's state is only picked up after this update, so it runs after every
            // change to the key.
            SDL_GameControllerUpdate();
        }

        [DllImport("libSDL2-2.0.so.0")] static extern IntPtr SDL_JoystickFromInstanceID(int id);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport("libSDL2-2.0.so.0")] static extern void SDL_GameControllerUpdate();

        static void Touch(int x, int y, bool down)
        {
            SetTouches(new TouchLocation(0, down ? TouchLocationState.Pressed : TouchLocationState.Released, new Vector2(x, y)));
            // The touch collection and InputManager's pointer fields are both set, so code reading
            // either one sees the same tap.
            InputManager.touchLocation = new Point(x, y);
            InputManager.IsPressed = down;
            InputManager.IsReleased = !down;
            // Marks the input as not yet handled, so the screen acts on it during this update.
            InputManager.InputResolved = false;
            // Unlike Frames, ResetInputInfo is not called here, so the fields set above reach this
            // update.
            ScreenManager.Update(frameTime);
        }
    }

    /// <summary>What the player sees of the active screen, and what the game hands to the system.</summary>
    static class Shown
    {
        /// <summary>The active screen's texts.</summary>
        public static List<FloatingText> Texts() => Private<List<FloatingText>>("ScreenStrings");

        /// <summary>The words of the active screen's texts.</summary>
        public static List<string> Words() => Texts().Select(t => t.Text).ToList();

        /// <summary>The active screen's sprites.</summary>
        public static List<AnimatedEntity> Sprites() => Private<List<AnimatedEntity>>("ScreenComponents");

        /// <summary>The active screen's buttons.</summary>
        public static IEnumerable<Button> Buttons() => Sprites().OfType<Button>();

        /// <summary>A screen by name, active or not.</summary>
        public static Graphics.ScreenManager.Screen Screen(string name)
        {
            // Single throws unless exactly one screen has this name.
            return ((List<Graphics.ScreenManager.Screen>)typeof(ScreenManager).GetField("Screens", BindingFlags.NonPublic | BindingFlags.Static)
                .GetValue(null)).Single(s => s.name == name);
        }

        /// <summary>A private field of the active screen, of its own type or a base type.</summary>
        public static T Private<T>(string field)
        {
            Graphics.ScreenManager.Screen screen = ScreenManager.activeScreen;
            // If no type declares the field, the walk goes past object and GetField then throws a
            // NullReferenceException. A wrong T throws an InvalidCastException.
            for (Type type = screen.GetType(); ; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance);
                if (info != null)
                {
                    return (T)info.GetValue(screen);
                }
            }
        }

        /// <summary>The intents the game starts while acting (the stand-in writes them to the console).</summary>
        public static string Intents(Action act)
        {
            TextWriter console = Console.Out;
            StringWriter written = new StringWriter();
            Console.SetOut(written);
            try
            {
                // Everything written to the console while act runs is returned, not only intents.
                act();
            }
            finally
            {
                // Restored in finally, so a failing act does not leave the console redirected.
                Console.SetOut(console);
            }
            return written.ToString();
        }
    }

    /// <summary>A save file in the game's isolated storage, as bytes (null when there is none).</summary>
    static class SaveFile
    {
        public static byte[] Read(string name)
        {
            using IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();
            if (!storage.FileExists(name))
            {
                // A missing file reads as null, and Write(null) deletes the file. A Read followed
                // by a Write therefore also restores "no file".
                return null;
            }
            using Stream file = storage.OpenFile(name, FileMode.Open);
            MemoryStream bytes = new MemoryStream();
            file.CopyTo(bytes);
            return bytes.ToArray();
        }

        public static void Write(string name, byte[] bytes)
        {
            using IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();
            if (bytes == null)
            {
                if (storage.FileExists(name))
                {
                    storage.DeleteFile(name);
                }
                return;
            }
            using Stream file = storage.OpenFile(name, FileMode.Create);
            file.Write(bytes);
        }

        /// <summary>A level's local high scores, best first, as the game reads them from its file.</summary>
        public static List<ScoreData> Scores(string level)
        {
            HighScores store = HighScores.GetInstance();
            // The file is opened for this read only and closed again before returning.
            Assert.True(store.OpenAndLoadFile());
            List<ScoreData> scores = store.GetHSDataForMode(level);
            store.CloseAndUnloadFile();
            return scores;
        }
    }

    /// <summary>Keeps the player's progress (its save and the stars the game holds) and high scores, and puts them back; the high scores start empty.</summary>
    sealed class KeptSaves : IDisposable
    {
        const string Scores = "DDHighScores.xml";
        /// <summary>
        /// Field initializers run before the constructor body, so the existing scores are read here
        /// before the constructor deletes the file.
        /// </summary>
        readonly byte[] progress = SaveFile.Read(LevelProgression.fileLocation), scores = SaveFile.Read(Scores);
        /// <summary>
        /// Stars are kept by index; putting them back assumes StarProgress has the same order and
        /// length in Dispose.
        /// </summary>
        readonly int[] stars = SCR_Selection.StarProgress.Select(level => level.achievedStars).ToArray();
        readonly int totalStars = LevelProgression.totalStars;

        public KeptSaves()
        {
            SaveFile.Write(Scores, null);
        }

        public void Dispose()
        {
            SaveFile.Write(LevelProgression.fileLocation, progress);
            SaveFile.Write(Scores, scores);
            for (int i = 0; i < stars.Length; i++)
            {
                SCR_Selection.StarProgress[i].achievedStars = stars[i];
            }
            LevelProgression.totalStars = totalStars;
        }
    }
}
