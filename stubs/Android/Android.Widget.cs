// Stand-in for Android's widgets (FrameLayout, TextView, EditText, Button) and text watchers: the widgets keep
// their text, layout and listeners and draw nothing, the game's window being the screen. An EditText that has the
// soft keyboard takes the keys typed into the window.
using System.Collections.Generic;
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Android.Widget
{
    public class FrameLayout : ViewGroup
    {
        public class LayoutParams : Java.Lang.Object
        {
            // Fill gravity with a given size puts the view at its margins
            public LayoutParams(int width, int height, GravityFlags gravity)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; }

            public int Height { get; }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }
        }
    }

    public class TextView : View
    {
        public enum BufferType
        {
            Editable = 2
        }

        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();

        public string Text { get; private set; } = string.Empty;

        public string Hint { get; set; }

        public GravityFlags Gravity { get; set; }

        public void SetText(string text, BufferType type)
        {
            Text = text;
            foreach (ITextWatcher watcher in watchers)
            {
                watcher.AfterTextChanged(new Editable(text));
            }
        }

        public void AddTextChangedListener(ITextWatcher watcher)
        {
            watchers.Add(watcher);
        }

        // Views draw nothing: their looks are not kept
        public void SetTextColor(Android.Graphics.Color color)
        {
        }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
        }

        public void SetMaxLines(int maxLines)
        {
        }

        public void SetSingleLine(bool singleLine)
        {
        }

        public void SetWidth(int pixels)
        {
        }

        public void SetHeight(int pixels)
        {
        }
    }

    public class EditText : TextView
    {
        int selection;

        public EditText(Context context)
        {
        }

        public void SetSelection(int index)
        {
            selection = index;
        }

        // A key typed while this view has the soft keyboard: Enter goes to the key listener as a hardware Enter key
        // does (down, then up), Backspace deletes before the cursor, a character goes in at the cursor
        internal void Type(TextInputEventArgs e)
        {
            if (e.Key == Keys.Enter)
            {
                KeyListener?.OnKey(this, Keycode.Enter, new KeyEvent(KeyEventActions.Down));
                KeyListener?.OnKey(this, Keycode.Enter, new KeyEvent(KeyEventActions.Up));
            }
            else if (e.Key == Keys.Back && selection > 0)
            {
                SetText(Text.Remove(--selection, 1), BufferType.Editable);
            }
            else if (!char.IsControl(e.Character))
            {
                SetText(Text.Insert(selection++, e.Character.ToString()), BufferType.Editable);
            }
        }
    }

    public class Button : TextView
    {
        public Button(Context context)
        {
        }
    }
}

namespace Android.Text
{
    public interface IEditable : Java.Lang.ICharSequence
    {
    }

    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable s);
    }

    // The text of an EditText as its watchers see it
    class Editable : Java.Lang.Object, IEditable
    {
        readonly string text;

        public Editable(string text)
        {
            this.text = text;
        }

        public char CharAt(int index)
        {
            return text[index];
        }

        public int Length()
        {
            return text.Length;
        }
    }
}
