// Stand-in for MonoGame's Android platform: AndroidGameActivity, Game.Activity, and the input of the game's view.
// The left mouse button is the finger on the touch screen, fed to TouchPanel as the phone's touches are; the text
// typed into the game's window goes to the view that has the soft keyboard; Escape is the phone's Back key (the soft
// keyboard's while it is up: it closes).
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.InteropServices;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Android.App.Activity
    {
        GameView gameView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Game.Activity = this;
            base.OnCreate(savedInstanceState);
        }

        // The game's view comes on the screen with the first content view and takes the input from then on
        public override void SetContentView(View view)
        {
            base.SetContentView(view);
            if (gameView == null)
            {
                Game game = (Game)typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                gameView = new GameView(game, this);
                game.Components.Add(gameView);
            }
        }
    }

    public static class GameExtensions
    {
        static AndroidGameActivity activity;

        extension(Game)
        {
            public static AndroidGameActivity Activity
            {
                get { return activity; }
                internal set { activity = value; }
            }
        }
    }

    // The game view's input: a touch belongs to the view it lands on, one laid over the game or else the game's own
    class GameView : GameComponent
    {
        static readonly MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) });

        // The Back key is the Back button of a virtual game pad, which MonoGame reads as GamePad's Buttons.Back
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
        [DllImport("libSDL2-2.0.so.0")] static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport("libSDL2-2.0.so.0")] static extern void SDL_GameControllerUpdate();
        const int GameControllerType = 1, BackButton = 4;

        // The finger and the Back key as the window's events tell them, as the phone's are: a tap or a key press that is
        // over within one frame counts too
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int SDL_EventFilter(IntPtr userdata, IntPtr sdlEvent);
        [DllImport("libSDL2-2.0.so.0")] static extern void SDL_AddEventWatch(SDL_EventFilter filter, IntPtr userdata);
        const int KeyDownEvent = 0x300, MouseButtonDownEvent = 0x401, MouseButtonUpEvent = 0x402, LeftButton = 1, EscapeKey = 27;
        static readonly SDL_EventFilter watch = Watch;
        static readonly ConcurrentQueue<(bool Down, Point Position)> fingerEvents = new ConcurrentQueue<(bool Down, Point Position)>();
        static bool backPressed;

        readonly Android.App.Activity activity;
        readonly IntPtr backKey;
        readonly InputMethodManager keyboard;
        bool backTakenByKeyboard;
        bool down;
        View touched;

        public GameView(Game game, Android.App.Activity activity) : base(game)
        {
            this.activity = activity;
            // The pointer shows where the finger lands
            game.IsMouseVisible = true;
            keyboard = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            game.Window.TextInput += (sender, e) => keyboard.Served?.Type(e);
            backKey = SDL_JoystickOpen(SDL_JoystickAttachVirtual(GameControllerType, 6, 15, 0));
            SDL_AddEventWatch(watch, IntPtr.Zero);
        }

        // SDL_MouseButtonEvent: type, timestamp, windowID, which, button (16), state, clicks, padding, x (20), y (24);
        // SDL_KeyboardEvent: type, timestamp, windowID, state, repeat, padding, keysym: scancode (16), sym (20)
        static int Watch(IntPtr userdata, IntPtr sdlEvent)
        {
            int type = Marshal.ReadInt32(sdlEvent);
            if ((type == MouseButtonDownEvent || type == MouseButtonUpEvent) && Marshal.ReadByte(sdlEvent, 16) == LeftButton)
            {
                fingerEvents.Enqueue((type == MouseButtonDownEvent, new Point(Marshal.ReadInt32(sdlEvent, 20), Marshal.ReadInt32(sdlEvent, 24))));
            }
            else if (type == KeyDownEvent && Marshal.ReadInt32(sdlEvent, 20) == EscapeKey)
            {
                backPressed = true;
            }
            return 1;
        }

        public override void Update(GameTime gameTime)
        {
            // Back while the soft keyboard is up is the keyboard's: it closes, the views it served stay, the game sees no Back
            bool back = backPressed || Keyboard.GetState().IsKeyDown(Keys.Escape);
            backPressed = false;
            if (back && keyboard.Served != null)
            {
                keyboard.Served = null;
                backTakenByKeyboard = true;
            }
            backTakenByKeyboard &= back;
            // set at once, as the game may run several frames before SDL's next look at its devices
            SDL_JoystickSetVirtualButton(backKey, BackButton, (byte)(back && !backTakenByKeyboard ? 1 : 0));
            SDL_GameControllerUpdate();
            // The finger's presses and lifts, in order and one a frame so that the game sees each; held, it moves with the pointer
            if (fingerEvents.TryDequeue(out (bool Down, Point Position) finger))
            {
                Touch(finger.Down, finger.Position);
            }
            else if (down && touched == null)
            {
                addEvent.Invoke(null, new object[] { 0, TouchLocationState.Moved, Mouse.GetState().Position.ToVector2() });
            }
        }

        void Touch(bool press, Point position)
        {
            if (press == down)
            {
                return;
            }
            down = press;
            if (press)
            {
                touched = activity.ContentParent.ChildAt(position);
            }

            if (touched == null)
            {
                addEvent.Invoke(null, new object[] { 0, press ? TouchLocationState.Pressed : TouchLocationState.Released, position.ToVector2() });
            }
            else if (!press)
            {
                touched.ClickListener?.OnClick(touched);
            }
        }
    }
}
