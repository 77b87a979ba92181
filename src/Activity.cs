/*
 * Starts the game on Android. The activity stores itself in a static field, creates the game,
 * shows the View that the game registers in its services as the screen content, starts the mobile
 * ads library and then runs the game.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Doodle_Defense
{
    [Activity(Label = "Doodle Defense Android Lite"
        , MainLauncher = true
        , Icon = "@drawable/icon"
        , Theme = "@drawable/developer"
        , AlwaysRetainTaskState = true
        , LaunchMode = LaunchMode.SingleInstance
        , ScreenOrientation = ScreenOrientation.SensorLandscape
        , ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class Activity : Microsoft.Xna.Framework.AndroidGameActivity
    {
        public static Activity Instance;

        public View MainView;

        protected override void OnCreate(Bundle bundle)
        {
            // Set before anything else so the activity can already be reached through Instance
            // while the game below is being built.
            Instance = this;
            
            base.OnCreate(bundle);

            Game1 game = new Game1();

            MainView = (View)game.Services.GetService(typeof(View));

            SetContentView(MainView);

            try
            {
                // Any failure here is caught and dropped, so the game still starts.
                MobileAds.Initialize(this.ApplicationContext);
            }
            catch (System.Exception e)
            {
            }

            game.Run();
        }
    }
}
