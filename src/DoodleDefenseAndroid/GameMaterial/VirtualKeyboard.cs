/*
 * Lays a single-line Android text box over the game view for typing, with a transparent
 * screen-sized button below it. ShowKeyBoard attaches both views, fills in the text and forces the
 * soft keyboard open. HideKeyBoard closes the keyboard, returns the text without newlines and
 * detaches the views. The caller's callback is kept in static fields of three listener classes and
 * runs on an Enter key press, when a newline appears in the text, or when the button is tapped.
 * Because those fields are static, they are shared by every instance, and the latest ShowKeyBoard
 * call decides what runs.
 */
using System;

using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Text;
using Java.Lang;
using Android.Views.InputMethods;
using Microsoft.Xna.Framework;
using Graphics.ScreenManager.Resolution;

namespace DoodleDefenseAndroid.GameMaterial
{
    public class VirtualKeyboard
    {
        #region Keyboard Solution

        EditText            editview;
        FrameLayout.LayoutParams editlayout;
        Button exitButton;
        FrameLayout.LayoutParams exitlayout;

        EnterKeyListener    physicalKeyListener;
        KeyTextWatcher      softKeyListener;
        CloseButtonListener closeListener;

        /// <summary>
        /// Height of the text box in pixels. It is also the button's top margin, so the button
        /// covers the area below the box.
        /// </summary>
        const int inputHeight = 100;
        public delegate void Callback();
        public Callback setcallback;

        public VirtualKeyboard()
        {
            editview    = new EditText(Microsoft.Xna.Framework.Game.Activity.ApplicationContext);
            editview.SetMaxLines(1);
            editview.SetSingleLine(true);
            editview.SetTextSize(ComplexUnitType.Pt, 16);
            editview.SetTextColor(Android.Graphics.Color.Black);
            editview.Gravity = GravityFlags.CenterVertical;
            editview.SetPadding(5, 1, 5, 1);
            editview.SetBackgroundColor(Android.Graphics.Color.White);
            editlayout          = new FrameLayout.LayoutParams((int)Resolutions.screenResolution.X, inputHeight, GravityFlags.Fill);
            exitlayout = new FrameLayout.LayoutParams((int)Resolutions.screenResolution.X, (int)Resolutions.screenResolution.Y, GravityFlags.Fill);
            exitlayout.TopMargin = inputHeight;
            exitlayout.LeftMargin = 0;

            // setcallback is still null here, so the listener adds nothing. ShowKeyBoard assigns
            // the real delegate later.
            physicalKeyListener = new EnterKeyListener(setcallback);

            exitButton = new Button(Microsoft.Xna.Framework.Game.Activity.ApplicationContext);
            // ShowKeyBoard later assigns closeDelegate directly, which replaces
            // SilentKeyboardClose with the caller's callback.
            closeListener = new CloseButtonListener(SilentKeyboardClose);
            exitButton.SetOnClickListener(closeListener);

            Point widthHeight = new Point((int)Resolutions.screenResolution.X, (int)Resolutions.screenResolution.Y);
            exitButton.SetWidth(widthHeight.X);
            exitButton.SetHeight(widthHeight.Y);
            exitButton.SetBackgroundColor(Android.Graphics.Color.Transparent);

            editview.SetOnKeyListener(physicalKeyListener);

            softKeyListener      = new KeyTextWatcher(setcallback);
            editview.AddTextChangedListener(softKeyListener);
        }

        private void SilentKeyboardClose()
        {
            HideKeyBoard();
        }

        /// <summary>
        /// Returns false if anything throws, for example when currentString is null and its Length
        /// is read.
        /// </summary>
        public bool ShowKeyBoard(Callback callback, string title, string description, string currentString, string placeholder = "")
        {
            bool returnValue = false;

            try
            {
                setcallback = callback;
                // Plain assignment replaces any delegates added earlier, so only this caller's
                // callback runs.
                EnterKeyListener.completedDelegate = setcallback;
                KeyTextWatcher.completedDelegate = setcallback;
                CloseButtonListener.closeDelegate = setcallback;

                Microsoft.Xna.Framework.Game.Activity.AddContentView(editview, editlayout);
                Microsoft.Xna.Framework.Game.Activity.AddContentView(exitButton, exitlayout);

                // Removing and re-adding each view makes it the last child of the parent, so it is
                // drawn above the game view. The button goes last so it sits on top.
                Android.Views.ViewGroup viewgroup = (Android.Views.ViewGroup)editview.Parent;
                viewgroup.RemoveView(editview);
                viewgroup.AddView(editview);

                viewgroup.RemoveView(exitButton);
                viewgroup.AddView(exitButton);

                editview.RequestFocus();
                editview.SetText(currentString, TextView.BufferType.Editable);
                // Puts the cursor after the existing text.
                editview.SetSelection(currentString.Length);
                editview.Hint = placeholder;

                exitButton.Top = inputHeight;
                exitButton.Left = 0;

                // Send focus to the editview
                InputMethodManager imm = (InputMethodManager)Microsoft.Xna.Framework.Game.Activity.GetSystemService(global::Android.Content.Context.InputMethodService);
                imm.ShowSoftInput(editview, ShowFlags.Forced);
                imm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);

                returnValue = true;
            }
            catch (System.Exception e)
            {
                // failed to show keyboard
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Removes "\r\n" first, then "\n". For example, "abc\r\n" gives "abc". Because the
        /// callbacks fire once a newline is typed, callers get the text without it. Any exception
        /// gives an empty string.
        /// </summary>
        public string HideKeyBoard()
        {
            string returnVal = string.Empty;
            try
            {
                InputMethodManager imm = (InputMethodManager)Microsoft.Xna.Framework.Game.Activity.GetSystemService(global::Android.Content.Context.InputMethodService);
                imm.HideSoftInputFromWindow(editview.WindowToken, 0);
                returnVal = editview.Text;
                returnVal = returnVal.Replace("\r\n", string.Empty).Replace("\n", string.Empty);

                Android.Views.ViewGroup parentview = (Android.Views.ViewGroup)editview.Parent;
                // The parent is null once the views are detached, so a second call skips the
                // removal.
                if (parentview != null)
                {
                    parentview.RemoveView(editview);
                    parentview.RemoveView(exitButton);
                }
            }
            catch (System.Exception e)
            {
                returnVal = string.Empty;
            }

            return returnVal;
        }

        /// <summary>
        /// Each listener's Dispose clears its static delegate, so the old callback cannot run after
        /// this.
        /// </summary>
        public void Dispose()
        {
            if (physicalKeyListener != null)
            {
                physicalKeyListener.Dispose();
                physicalKeyListener = null;
            }

            if (softKeyListener != null)
            {
                softKeyListener.Dispose();
                softKeyListener = null;
            }

            if (closeListener != null)
            {
                closeListener.Dispose();
                closeListener = null;
            }

            setcallback = null;
        }

        #region LISTENERS

        /// <summary>
        /// Derives from Java.Lang.Object so Android can hold it as a click listener. The delegate
        /// it calls is static.
        /// </summary>
        private class CloseButtonListener : Java.Lang.Object, Android.Views.View.IOnClickListener
        {
            public static VirtualKeyboard.Callback closeDelegate;

            public CloseButtonListener() { }

            public CloseButtonListener(VirtualKeyboard.Callback completed)
            {
                closeDelegate += completed;
            }

            public void OnClick(View v)
            {
                if (closeDelegate != null)
                {
                    closeDelegate();
                }
            }

            protected override void Dispose(bool disposing)
            {
                closeDelegate = null;

                base.Dispose(disposing);
            }
        }

        private class EnterKeyListener : Java.Lang.Object, View.IOnKeyListener
        {
            public static VirtualKeyboard.Callback completedDelegate;


            public EnterKeyListener() {} 

            public EnterKeyListener(VirtualKeyboard.Callback completed)
            {
                completedDelegate += completed;
            }

            /// <summary>
            /// Only Enter key-down runs the callback. Enter repeat and key-up events are consumed
            /// without action, so each press triggers once. Other keys return false and go on to
            /// the text box.
            /// </summary>
            public bool OnKey(Android.Views.View v, [GeneratedEnum] Keycode keyCode, KeyEvent e)
            {
                bool handled = false;
                if (e.Action == KeyEventActions.Down && keyCode == Keycode.Enter)
                {
                    handled = true;
                    
                    if (completedDelegate != null)
                    {
                        completedDelegate();
                    }
                }
                else if (e.Action == KeyEventActions.Multiple && keyCode == Keycode.Enter)
                {
                    handled = true;
                }
                else if (e.Action == KeyEventActions.Up && keyCode == Keycode.Enter)
                {
                    handled = true;
                }

                return handled;
            }

            protected override void Dispose(bool disposing)
            {
                completedDelegate = null;

                base.Dispose(disposing);
            }
        }

        private class KeyTextWatcher : Java.Lang.Object, ITextWatcher
        {
            public static VirtualKeyboard.Callback completedDelegate;

            public KeyTextWatcher(VirtualKeyboard.Callback _delegate)
            {
                completedDelegate += _delegate;
            }

            /// <summary>
            /// Stops at the first newline, so the callback runs at most once per change, however
            /// many newlines there are.
            /// </summary>
            public void AfterTextChanged(IEditable s)
            {

                for (int i = 0; i < s.Length(); i++)
                {
                    if (s.CharAt(i) == '\n')
                    {
                        if (completedDelegate != null)
                        {
                            completedDelegate();
                        }
                        break;
                    }
                }
            }

            public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
            {

            }

            public void OnTextChanged(ICharSequence s, int start, int before, int count)
            {

            }

            protected override void Dispose(bool disposing)
            {
                completedDelegate = null;

                base.Dispose(disposing);
            }
        }
        #endregion

        #endregion
    }
}
