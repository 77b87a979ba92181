// Stand-in for MonoGame's Android platform: AndroidGameActivity, Game.Activity, and the input of the game's view.
// The left mouse button is the finger on the touch screen, fed to TouchPanel as the phone's touches are; the text
// typed into the game's window goes to the view that has the soft keyboard; Escape is the phone's Back key.
using System;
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
        const int GameControllerType = 1, BackButton = 4;

        readonly Android.App.Activity activity;
        readonly IntPtr backKey;
        bool down;
        View touched;

        public GameView(Game game, Android.App.Activity activity) : base(game)
        {
            this.activity = activity;
            // The pointer shows where the finger lands
            game.IsMouseVisible = true;
            InputMethodManager keyboard = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            game.Window.TextInput += (sender, e) => keyboard.Served?.Type(e);
            backKey = SDL_JoystickOpen(SDL_JoystickAttachVirtual(GameControllerType, 6, 15, 0));
        }

        public override void Update(GameTime gameTime)
        {
            SDL_JoystickSetVirtualButton(backKey, BackButton, (byte)(Keyboard.GetState().IsKeyDown(Keys.Escape) ? 1 : 0));
            MouseState mouse = Mouse.GetState();
            bool wasDown = down;
            down = mouse.LeftButton == ButtonState.Pressed;

            if (down && !wasDown)
            {
                touched = activity.ContentParent.ChildAt(mouse.Position);
            }

            if (touched == null && (down || wasDown))
            {
                TouchLocationState state = !down ? TouchLocationState.Released : wasDown ? TouchLocationState.Moved : TouchLocationState.Pressed;
                addEvent.Invoke(null, new object[] { 0, state, mouse.Position.ToVector2() });
            }
            else if (touched != null && wasDown && !down)
            {
                touched.ClickListener?.OnClick(touched);
            }
        }
    }
}
