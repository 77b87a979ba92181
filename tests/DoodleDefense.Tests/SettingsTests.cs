/*
 * Checks that preferences and level stars are written to storage and read back as at the start of
 * a run. The test changes mute, difficulty, the rated flag and the last user, and saves star
 * lists. It then resets those values in memory and calls AssetLoader.LoadGamePreferences and
 * LevelProgression.LoadLevelProgression to see the saved ones return. The old in-memory values and
 * the bytes of both files are kept first and restored in the finally block.
 */
using System.Collections.Generic;
using System.Linq;
using Audio;
using GameMaterial.Levels;
using Graphics;
using Graphics.Settings;
using Xunit;

namespace DoodleDefense.Tests
{
    [Collection("Game")]
    public class SettingsTests
    {
        readonly GameFixture game;

        public SettingsTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void TheSettingsAndLevelStarsSurviveARestart()
        {
            game.Run(() =>
            {
                byte[] preferences = SaveFile.Read("DDPreferences.xml"), stars = SaveFile.Read(LevelProgression.fileLocation);
                (bool mute, int difficulty, bool rated, string user, string password) =
                    (GameSettings.mute_Audio, GameSettings.GameDifficulty, GameSettings.wasRated, GameSettings.lastKnown_username, GameSettings.lastKnown_password);
                // The stars file is emptied so that only the lists saved below are read back.
                SaveFile.Write(LevelProgression.fileLocation, null);
                try
                {
                    GameSettings.ChangeAudio(!mute);
                    GameSettings.ChangeDifficulty(difficulty == 2 ? 1 : 2);
                    GameSettings.ChangeWasRated(!rated);
                    GameSettings.SetLastKnownUser("Doodler", "secret", true);
                    // a longer list saved before is overwritten whole
                    LevelProgression.SaveLevelProgression(new List<LevelProgression> { new LevelProgression("1", 0, 3), new LevelProgression("2", 1, 5), new LevelProgression("3", 2, 0) });
                    LevelProgression.SaveLevelProgression(new List<LevelProgression> { new LevelProgression("1", 0, 3), new LevelProgression("2", 1, 5) });

                    // forgotten in memory, as a new run has not read them yet; then read as the start reads them
                    (GameSettings.mute_Audio, SoundManager.mute_SFX, GameSettings.GameDifficulty, GameSettings.wasRated) = (mute, mute, difficulty, rated);
                    GameSettings.SetLastKnownUser(null, null);
                    AssetLoader.LoadGamePreferences();
                    // Both mute flags come back inverted, the difficulty comes back as the other
                    // value, and the user and password come back as set.
                    Assert.Equal((!mute, !mute, difficulty == 2 ? 1 : 2, !rated, "Doodler", "secret"),
                        (GameSettings.mute_Audio, SoundManager.mute_SFX, GameSettings.GameDifficulty, GameSettings.wasRated, GameSettings.lastKnown_username, GameSettings.lastKnown_password));
                    // Only two entries come back, so the earlier three-entry save left no trailing
                    // level 3.
                    Assert.Equal(new[] { "1:3", "2:5" }, LevelProgression.LoadLevelProgression().Select(level => level.ID + ":" + level.achievedStars));
                }
                finally
                {
                    // Memory is put back first. The files are then overwritten with the bytes kept
                    // at the start, whatever the setters wrote.
                    GameSettings.ChangeAudio(mute, false);
                    GameSettings.ChangeDifficulty(difficulty, false);
                    GameSettings.ChangeWasRated(rated, false);
                    GameSettings.SetLastKnownUser(user, password);
                    SaveFile.Write("DDPreferences.xml", preferences);
                    SaveFile.Write(LevelProgression.fileLocation, stars);
                }
            });
        }
    }
}
