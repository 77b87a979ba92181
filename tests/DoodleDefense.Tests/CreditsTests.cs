/*
 * Checks, on the game's thread through the shared game fixture, that the credits screen's contact
 * buttons start a send-mail intent and a view intent. It taps each button while the console is
 * captured, returns to the title, and only then asserts, so a failed assertion still leaves the
 * game at the title for the next test.
 */
using Xunit;

namespace DoodleDefense.Tests
{
    [Collection("Game")]
    public class CreditsTests
    {
        readonly GameFixture game;

        public CreditsTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void TheContactButtonsHandAnEmailAndTheWebSiteToTheSystem()
        {
            game.Run(() =>
            {
                Play.Tap("CREDIT");
                Play.Until("CREDIT");
                Play.Frames(60);
                // Each tap is captured on its own, so email holds only what the EMAIL tap wrote
                // and site only what the SITE tap wrote.
                string email = Shown.Intents(() => Play.Tap("EMAIL"));
                string site = Shown.Intents(() => Play.Tap("SITE"));
                Play.Back();
                Play.Until("TITLE");
                Play.Frames(60);
                Assert.Contains("act=android.intent.action.SEND typ=message/rfc822 extras={android.intent.extra.EMAIL=[support@studio.example], "
                    + "android.intent.extra.SUBJECT=Support for Doodle Defense Android", email);
                Assert.Contains("act=android.intent.action.VIEW dat=http://studio.example/blog/doodle-defense", site);
            });
        }
    }
}
