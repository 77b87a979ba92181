/*
 * Walks from the title to the level selection and to a level's briefing, and checks what they show
 * and do. The first test saves a star set to the level progression file, rebuilds the selection
 * from it and reads every button's text and art row. The briefing test inspects the words shown,
 * the greyed sprites and private level data by reflection, and checks the difficulty written to
 * DDPreferences.xml. A test that changes saved files or static state keeps the old values and puts
 * them back in a finally block, since all tests share one game.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml.Serialization;
using GameMaterial.Levels;
using GameMaterial.Screens;
using Graphics.Display.Buttons;
using Graphics.Settings;
using Microsoft.Xna.Framework;
using Xunit;

namespace DoodleDefense.Tests
{
    [Collection("Game")]
    public class SelectionTests
    {
        readonly GameFixture game;

        public SelectionTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Taps INGAME on the title and waits for the selection screen, then runs 60 more frames
        /// before the caller taps anything.
        /// </summary>
        static void ToSelection()
        {
            Play.Tap("INGAME");
            Assert.True(Play.Until("SELECTION"));
            Play.Frames(60);
        }

        /// <summary>
        /// Goes through the selection and taps the level's button, which must open the
        /// LEVELCONFIRMATION briefing.
        /// </summary>
        static void ToBriefing(string level)
        {
            ToSelection();
            Play.Tap(level);
            Assert.True(Play.Until("LEVELCONFIRMATION"));
            Play.Frames(60);
        }

        [Fact]
        public void TheSelectionShowsWorldOnesLevelsAndSurvivalWithTheSavedStarsAndLocks()
        {
            game.Run(() =>
            {
                // The in-memory progress, the total stars and the file's bytes are kept so the
                // finally block can restore all three.
                List<LevelProgression> progress = SCR_Selection.StarProgress;
                int total = LevelProgression.totalStars;
                byte[] saved = SaveFile.Read(LevelProgression.fileLocation);
                try
                {
                    // saved: 3 stars on level 1, 2 on level 2; the selection reads them as at the start of a run
                    SaveFile.Write(LevelProgression.fileLocation, null);
                    // Keeps each level's ID and required stars and replaces only the achieved
                    // stars: 3 for level 1, 2 for level 2, 0 elsewhere.
                    LevelProgression.SaveLevelProgression(progress.Select(level =>
                        new LevelProgression(level.ID, level.requiredStars, level.ID == "1" ? 3 : level.ID == "2" ? 2 : 0)).ToList());
                    // Emptied before LoadScreenContent, so the selection's star list is filled
                    // again from what was just saved.
                    SCR_Selection.StarProgress = new List<LevelProgression>();
                    new SCR_Selection().LoadScreenContent();

                    ToSelection();
                    // each button's text and art row (stars 0-5, 6 = locked), top to bottom, left to right
                    Assert.Equal("World 1/0 SURVIVAL/0 1/3 2/2 3/0 4/0 x7/6 x9/6 x11/6 x13/6 x15/6 x17/6", string.Join(" ",
                        Shown.Buttons().OfType<TextButton>().OrderBy(b => b.position.Y).ThenBy(b => b.position.X).Select(b => b.text.Text + "/" + b.currentFrame / 2)));
                    Assert.Contains(":5", Shown.Words());
                    Play.Back();
                    Assert.True(Play.Until("TITLE"));
                    Play.Frames(60);
                }
                finally
                {
                    SaveFile.Write(LevelProgression.fileLocation, saved);
                    (SCR_Selection.StarProgress, LevelProgression.totalStars) = (progress, total);
                }
            });
        }

        [Fact]
        public void TheBriefingShowsTheLevelSavesTheDifficultyAndAcceptStartsIt()
        {
            game.Run(() =>
            {
                int difficulty = GameSettings.GameDifficulty;
                byte[] preferences = SaveFile.Read("DDPreferences.xml");
                try
                {
                    ToBriefing("1");
                    Assert.Superset(new HashSet<string> { "WORLD 1 - 1: First Doodles", "10", "20", "300", "600", "1500" }, Shown.Words().ToHashSet());
                    // only the arrow tower is bright: the other towers, upgrades, elements, wall and sell are greyed
                    Assert.Equal(9, Shown.Sprites().Count(sprite => sprite.curColor == new Color(50, 50, 50, 180)));
                    Assert.Equal(Color.White, Shown.Sprites().Single(sprite => sprite.position == new Vector2(250, 139)).curColor);
                    // the map's 38 blocks, and the enemy row: five waves of normal doodles, the last a boss
                    Assert.Equal(38, Shown.Private<System.Collections.IList>("LevelTowers").Count);
                    Assert.Equal(new[] { "0:0.8", "0:0.8", "0:0.8", "0:0.8", "0:1.5" }, Shown.Private<System.Collections.IList>("LevelEnemies").Cast<object>()
                        .Select(enemy => enemy.GetType().GetField("Identifier").GetValue(enemy) + ":" + enemy.GetType().GetField("scale").GetValue(enemy)));

                    // another difficulty is saved at once; then the player's own again
                    string[] choices = { "EASY", "NORMAL", "HARD" };
                    // Picks a difficulty different from the current one: 2 gives 1, and 0 or 1
                    // give 2. The value indexes choices directly.
                    int other = difficulty == 2 ? 1 : 2;
                    Play.Tap(choices[other]);
                    // Reads the preferences file straight from isolated storage and deserializes
                    // it as GS, so the check is on what was written and not on the in-memory
                    // setting.
                    using (var file = IsolatedStorageFile.GetUserStoreForApplication().OpenFile("DDPreferences.xml", System.IO.FileMode.Open))
                    {
                        Assert.Equal(other, ((GS)new XmlSerializer(typeof(GS)).Deserialize(file)).GameDifficulty);
                    }
                    // Tapping the original choice again saves the player's own difficulty once
                    // more before Accept.
                    Play.Tap(choices[difficulty]);
                    Play.Tap("Accept");
                    Assert.True(Play.Until("LOADING"));
                    Assert.True(Play.Until("INGAME", 3000));
                    Play.Frames(40);
                    Assert.True(Play.LeaveLevel());
                }
                finally
                {
                    // Memory is restored first, then the file is overwritten with the bytes read
                    // before the test.
                    GameSettings.ChangeDifficulty(difficulty, false);
                    SaveFile.Write("DDPreferences.xml", preferences);
                }
            });
        }

        [Fact]
        public void ALockedLevelsBriefingCannotBeAcceptedAndDenyGoesBack()
        {
            game.Run(() =>
            {
                ToBriefing("10");
                Assert.Contains("WORLD 1 - 10: Doodle King", Shown.Words());
                // Level 10 is locked here, so 60 frames after the tap the briefing is still the
                // current screen.
                Play.Tap("Accept");
                Play.Frames(60);
                Assert.Equal("LEVELCONFIRMATION", Play.Screen);
                Play.Tap("Deny");
                Assert.True(Play.Until("SELECTION"));
                Play.Frames(60);
                Play.Back();
                Assert.True(Play.Until("TITLE"));
                Play.Frames(60);
            });
        }
    }
}
