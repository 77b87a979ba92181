/*
 * Tests the title menu through the shared game: each button's screen and the way back, then exit,
 * mute and rate. Exit is read by reflection from the game's private _shouldExit flag and cleared
 * again. Mute is checked by reloading the preferences, and rate by capturing the Android intents
 * the tap sends. Each test restores what it changed in a finally block, so later tests start from
 * an unmuted, unrated, running game.
 */
using System.Linq;
using System.Reflection;
using Audio;
using Doodle_Defense;
using GameMaterial.Levels;
using Graphics;
using Graphics.Settings;
using Xunit;

namespace DoodleDefense.Tests
{
    [Collection("Game")]
    public class TitleTests
    {
        readonly GameFixture game;

        public TitleTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void EachMenuButtonReachesItsScreenAndExitEndsTheGame()
        {
            game.Run(() =>
            {
                // Each pair is a button's ID and the screen it must open; on failure the message
                // names where it went instead.
                foreach (var (button, screen) in new[] { ("INGAME", "SELECTION"), ("INDEX", "INDEX"), ("HIGHSCORES", "HIGHSCORES"), ("CREDIT", "CREDIT"), ("USER", "USER") })
                {
                    Play.Tap(button);
                    Assert.True(Play.Until(screen), button + " went to " + Play.Screen);
                    Play.Frames(60);
                    Play.Back();
                    Assert.True(Play.Until("TITLE"));
                    Play.Frames(60);
                }
                FieldInfo exiting = typeof(Microsoft.Xna.Framework.Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance);
                try
                {
                    Play.Tap("EXIT");
                    Play.Frames(90);
                    // Exit is seen through the private flag on the game instance rather than by
                    // the game stopping.
                    Assert.True((bool)exiting.GetValue(Game1._instance));
                }
                finally
                {
                    // Cleared so that later tests on the shared game instance do not find it
                    // exiting.
                    exiting.SetValue(Game1._instance, false);
                }
            });
        }

        [Fact]
        public void MuteSilencesTheGameAndIsSaved()
        {
            game.Run(() =>
            {
                Assert.False(GameSettings.mute_Audio);
                try
                {
                    Play.Tap("MUTE");
                    // One tap on MUTE is enough for PlaySound to report that nothing was played.
                    Assert.False(SoundManager.PlaySound("Victory"));
                    // forget it, then read the saved preferences back as the start does
                    GameSettings.ChangeAudio(false, false);
                    AssetLoader.LoadGamePreferences();
                    Assert.True(GameSettings.mute_Audio);
                    Play.Tap("MUTE");
                    Assert.True(SoundManager.PlaySound("Victory"));
                }
                finally
                {
                    GameSettings.ChangeAudio(false);
                }
            });
        }

        [Fact]
        public void RateHandsTheStoreLinkToTheSystemAndIsThenHidden()
        {
            game.Run(() =>
            {
                using (new KeptSaves())
                {
                    try
                    {
                        // Seven levels at three stars each are saved, and then the title is
                        // re-entered through the credit screen, so it is shown again after the
                        // saves change.
                        LevelProgression.SaveLevelProgression(Enumerable.Range(1, 7).Select(i => new LevelProgression(i.ToString(), 0, 3)).ToList());
                        Play.Tap("CREDIT");
                        Play.Until("CREDIT");
                        Play.Frames(60);
                        Play.Back();
                        Play.Until("TITLE");
                        Play.Frames(60);
                        // Shown.Intents returns, as text, the intents sent while the tap runs.
                        string intents = Shown.Intents(() => Play.Tap("RATE"));
                        Assert.Contains("act=android.intent.action.VIEW dat=market://details?id=DoodleDefense", intents);
                        Play.Frames(60);
                        Assert.DoesNotContain(Shown.Buttons(), b => b.ID == "RATE" && b.Visible);
                        Assert.True(GameSettings.wasRated);
                    }
                    finally
                    {
                        GameSettings.ChangeWasRated(false);
                    }
                }
            });
        }
    }
}
