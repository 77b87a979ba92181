// Stand-in for Android's Context and Intent, and for the device facts the game asks for: the device id
// (Settings.Secure, this machine's /etc/machine-id) and the network state (this machine's network interfaces).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using Android.Content;
using Android.Net;
using Android.Views.InputMethods;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";

        static readonly InputMethodManager inputMethodManager = new InputMethodManager();

        // The game's activity is its application's only one, so it is its own application context
        public Context ApplicationContext
        {
            get { return this; }
        }

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        // With no manifest the package is named after the game's assembly
        public string PackageName
        {
            get { return GetType().Assembly.GetName().Name; }
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case InputMethodService:
                    return inputMethodManager;
                case ConnectivityService:
                    return new ConnectivityManager();
                default:
                    return null;
            }
        }
    }

    public class ContentResolver : Java.Lang.Object
    {
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";

        readonly string action;
        readonly Android.Net.Uri data;
        string type;
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent(string action)
        {
            this.action = action;
        }

        public Intent(string action, Android.Net.Uri uri) : this(action)
        {
            data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            // Android builds a component from the context's package and the class; this stub keeps
            // only the type, ignores the context and leaves the action null.
            Component = type;
        }

        internal Type Component { get; }

        public static Intent CreateChooser(Intent target, string title)
        {
            Intent chooser = new Intent("android.intent.action.CHOOSER");
            // Android stores the target as an Intent extra; this stub stores its text, so the
            // chooser's ToString shows the target's action and extras.
            chooser.extras["android.intent.extra.INTENT"] = target.ToString();
            chooser.extras["android.intent.extra.TITLE"] = title;
            return chooser;
        }

        public void SetType(string type)
        {
            this.type = type;
        }

        public void PutExtra(string name, string value)
        {
            extras[name] = value;
        }

        public void PutExtra(string name, string[] value)
        {
            extras[name] = "[" + string.Join(", ", value) + "]";
        }

        public override string ToString()
        {
            return "Intent { act=" + action + (data == null ? "" : " dat=" + data) + (type == null ? "" : " typ=" + type)
                + (extras.Count == 0 ? "" : " extras={" + string.Join(", ", extras.Select(e => e.Key + "=" + e.Value)) + "}") + " }";
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string uriString;

        Uri(string uriString)
        {
            this.uriString = uriString;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return uriString;
        }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        // One for each network interface of this machine, loopback included (the score server may be on it)
        public NetworkInfo[] GetAllNetworkInfo()
        {
            return NetworkInterface.GetAllNetworkInterfaces().Select(n => new NetworkInfo(n.OperationalStatus == OperationalStatus.Up)).ToArray();
        }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(bool isConnected)
        {
            IsConnected = isConnected;
        }

        public bool IsConnected { get; }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            // The device's id is this machine's
            public static string GetString(ContentResolver resolver, string name)
            {
                // Any other name gives null here, whereas Android looks the setting up.
                return name == AndroidId ? File.ReadAllText("/etc/machine-id").Trim() : null;
            }
        }
    }
}
