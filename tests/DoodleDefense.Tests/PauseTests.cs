/*
 * Walks the pause screen of level 1: its stats, then Resume, Restart, Back and Main Menu, each
 * checked by the screen it reaches.
 */
using GameMaterial.Miscellaneous;
using Xunit;

namespace DoodleDefense.Tests
{
    [Collection("Game")]
    public class PauseTests
    {
        readonly GameFixture game;

        public PauseTests(GameFixture game)
        {
            this.game = game;
        }

        // once the level has faded in
        static void Pause()
        {
            Play.Frames(40);
            Play.Back();
            Assert.True(Play.Until("PAUSE"));
            Play.Frames(30);
        }

        [Fact]
        public void PauseShowsTheStatsAndEachButtonGoesWhereItSays()
        {
            game.Run(() =>
            {
                Play.StartLevel("1");
                Play.Frames(300);
                Pause();
                int played = Statistics.timePlayed;
                // time played, lives and gold of the round
                Assert.Contains("0:" + (played / 30).ToString("00"), Shown.Words());
                // Lives 20 and gold 10 are the values the test expects at this point of level 1.
                Assert.Contains("20", Shown.Words());
                Assert.Contains("10", Shown.Words());

                Play.Tap("RESUME");
                Assert.True(Play.Until("INGAME"));
                Pause();
                // The clock went on while the level was resumed.
                Assert.True(Statistics.timePlayed > played);
                Play.Tap("RESTART");
                Assert.True(Play.Until("LOADING"));
                Assert.True(Play.Until("INGAME", 3000));
                Pause();
                // A restart starts the clock again: under 60 frames is under two seconds.
                Assert.True(Statistics.timePlayed < 60);

                // Back leaves the level for the level selection
                Play.Back();
                Assert.True(Play.Until("SELECTION"));
                Play.Frames(60);
                Play.Back();
                Play.Until("TITLE");
                Play.Frames(60);

                Play.StartLevel("1");
                Pause();
                // A fresh level is started to reach Main Menu from the pause screen.
                Play.Tap("MAINMENU");
                Assert.True(Play.Until("TITLE"));
                Play.Frames(60);
            });
        }
    }
}
