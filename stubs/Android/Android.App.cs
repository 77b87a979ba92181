// Stand-in for Android's app host: the launcher, which creates the game's activity (the one marked MainLauncher)
// and has it run OnCreate, Activity with its window's content views, the [Activity] attribute and Bundle.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    static class Launcher
    {
        static void Main()
        {
            new Doodle_Defense.Activity().PerformCreate(null);
        }
    }

    public class Activity : Context
    {
        // The window's content: views laid over the game's own view, which on the desktop is the game's window
        internal readonly FrameLayout ContentParent = new FrameLayout();

        internal void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        // null is the game's own view (the desktop game registers none): the window alone
        public virtual void SetContentView(View view)
        {
            ContentParent.RemoveAllViews();
            if (view != null)
            {
                ContentParent.AddView(view);
            }
        }

        public void AddContentView(View view, FrameLayout.LayoutParams layoutParams)
        {
            view.Layout = layoutParams;
            ContentParent.AddView(view);
        }

        // The other apps (store page, e-mail, web site) are not here: their intents are written to the console.
        // The game's own activity is single-instance and already running.
        public void StartActivity(Intent intent)
        {
            if (intent.Component != GetType())
            {
                Console.WriteLine("StartActivity: " + intent);
            }
        }
    }

    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        SingleInstance = 3
    }

    public enum ScreenOrientation
    {
        SensorLandscape = 6
    }

    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenSize = 0x400
    }
}
