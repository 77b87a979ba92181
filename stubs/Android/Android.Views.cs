// Stand-in for Android's views: View and ViewGroup, laid over the game's window (they draw nothing; a touch that
// lands on one is its own), key events, the input method manager (the soft keyboard), and the small types the
// widgets use.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using Microsoft.Xna.Framework;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        // The view the focus is on (the stand-in has one window)
        internal static View Focused;

        internal FrameLayout.LayoutParams Layout;
        internal IOnClickListener ClickListener;
        internal IOnKeyListener KeyListener;

        public ViewGroup Parent { get; internal set; }

        public int Left { get; set; }

        public int Top { get; set; }

        // The root of the views this one is in stands for their window and is its token
        public View WindowToken
        {
            get { return Parent == null ? null : Parent.WindowToken ?? Parent; }
        }

        public void SetOnClickListener(IOnClickListener l)
        {
            ClickListener = l;
        }

        public void SetOnKeyListener(IOnKeyListener l)
        {
            KeyListener = l;
        }

        public void RequestFocus()
        {
            Focused = this;
        }

        // Views draw nothing: their looks are not kept
        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        public void SetBackgroundColor(Android.Graphics.Color color)
        {
        }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public interface IOnKeyListener
        {
            bool OnKey(View v, Keycode keyCode, KeyEvent e);
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public void AddView(View child)
        {
            children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View view)
        {
            children.Remove(view);
            view.Parent = null;
        }

        internal void RemoveAllViews()
        {
            foreach (View child in children)
            {
                child.Parent = null;
            }
            children.Clear();
        }

        // The child a touch at the point lands on: the top one whose frame holds it (with no layout it fills the group)
        internal View ChildAt(Point point)
        {
            return children.LastOrDefault(child => child.Layout == null
                || new Rectangle(child.Layout.LeftMargin, child.Layout.TopMargin, child.Layout.Width, child.Layout.Height).Contains(point));
        }
    }

    public enum GravityFlags
    {
        CenterVertical = 0x10,
        Fill = 0x77
    }

    public enum Keycode
    {
        Enter = 66
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
        Multiple = 2
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action)
        {
            Action = action;
        }

        public KeyEventActions Action { get; }
    }
}

namespace Android.Views.InputMethods
{
    public enum ShowFlags
    {
        Forced = 2
    }

    public enum HideSoftInputFlags
    {
        ImplicitOnly = 1
    }

    // The soft keyboard: what is typed into the game's window goes to the view it serves
    public class InputMethodManager : Java.Lang.Object
    {
        internal EditText Served;

        public void ShowSoftInput(View view, ShowFlags flags)
        {
            Served = (EditText)view;
        }

        // A keyboard that was asked for (every one here is) stays up through an ImplicitOnly hide
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags)
        {
            if (Served == null)
            {
                Served = (EditText)View.Focused;
            }
            else if (hideFlags != HideSoftInputFlags.ImplicitOnly)
            {
                Served = null;
            }
        }

        public void HideSoftInputFromWindow(View windowToken, HideSoftInputFlags flags)
        {
            if (Served?.WindowToken == windowToken)
            {
                Served = null;
            }
        }
    }
}

namespace Android.Runtime
{
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Graphics
{
    // ARGB values
    public enum Color : uint
    {
        Transparent = 0,
        Black = 0xFF000000,
        White = 0xFFFFFFFF
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Pt = 3
    }
}
