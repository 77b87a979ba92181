using System.Linq;
using Android.Views;
using Android.Widget;
using Xunit;

namespace DoodleDefense.Tests
{
    [Collection("Game")]
    public class TextEntryTests
    {
        readonly GameFixture game;

        public TextEntryTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void ANameTypedOnTheSoftKeyboardLandsInTheUserScreensField()
        {
            game.Run(() => Play.InUserScreen(() =>
            {
                // These are the points of the username field (y 102) and the password field (y
                // 166).
                Assert.Equal("Doodler", Type(400, 102, "Doodler"));
                // The password field shows a mask whose length does not follow the text: six
                // letters show as nine stars.
                Assert.Equal("*********", Type(400, 166, "secret"));
            }));
        }

        // Taps the field, puts the text in the soft keyboard's field and presses Enter through its key listener, as a
        // hardware Enter key does; what the field then shows
        static string Type(int x, int y, string text)
        {
            Play.Tap(x, y);
            EditText edit = Play.Keyboard.Served;
            // The served field must be attached to a view before text goes in.
            Assert.NotNull(edit?.Parent);
            edit.SetText(text, TextView.BufferType.Editable);
            edit.KeyListener.OnKey(edit, Keycode.Enter, new KeyEvent(KeyEventActions.Down));
            edit.KeyListener.OnKey(edit, Keycode.Enter, new KeyEvent(KeyEventActions.Up));
            // After Enter, the keyboard serves no field and its field is detached.
            Assert.Null(Play.Keyboard.Served);
            Assert.Null(edit.Parent);
            return Shown.Texts().Single(t => t.boundingBox.Contains(x, y)).Text;
        }
    }
}
