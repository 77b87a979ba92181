/*
 * Drives whole levels through the shared game fixture and checks the results screen: the score and
 * bonuses shown, the name typed into the high-score table, the stars saved to level progression,
 * and the retry and next buttons. Each level test runs inside a KeptSaves scope. It reads back,
 * through SaveFile and LevelProgression, what the results screen wrote. Two smaller tests build a
 * value pop-up and a floating text directly to check how they count and scale.
 */
using System;
using System.Linq;
using Doodle_Defense;
using GameMaterial.HighScores;
using GameMaterial.Levels;
using GameMaterial.Miscellaneous;
using GameMaterial.Text_Pop_Up;
using Graphics.Display;
using Microsoft.Xna.Framework;
using Xunit;

namespace DoodleDefense.Tests
{
    [Collection("Game")]
    public class ResultsTests
    {
        readonly GameFixture game;

        public ResultsTests(GameFixture game)
        {
            this.game = game;
        }

        // the level's best local score
        static (string, int) Best(string levelID)
        {
            // Takes the first entry of the level's score list, so an empty list makes the indexing
            // throw rather than return a default.
            ScoreData best = SaveFile.Scores(levelID)[0];
            return (best.name, best.score);
        }

        [Fact]
        public void TheTutorialsEndShowsItsScoreAndStarSavesThemWithTheTypedNameAndRetryPlaysItAgain()
        {
            game.Run(() =>
            {
                using (new KeptSaves())
                {
                    Play.StartLevel("1");
                    // the tutorial's skip ends level 1 with its score (and no lives: no time or lives bonus)
                    Play.Tap("SKIP");
                    Assert.True(Play.Until("WINLOSS"));
                    Play.Type("Ann");
                    // Entering the name must leave no text field served by the soft keyboard.
                    Assert.Null(Play.Keyboard.Served);
                    Play.Frames(60);
                    // the score, the next star's score (one star reached) and the name in the table
                    Assert.Contains("730", Shown.Words());
                    Assert.Contains("900", Shown.Words());
                    Assert.Contains("Ann", Shown.Words());
                    Assert.Equal(1, LevelProgression.LoadLevelProgression().Find(l => l.ID == "1").achievedStars);
                    Assert.Equal(("Ann", 730), Best("1"));

                    Play.Tap("RETRY");
                    Assert.True(Play.Until("LOADING"));
                    Assert.True(Play.Until("INGAME", 3000));
                    Play.Frames(60);
                    // A retry starts the level fresh, with the score back to 0 and the lives back
                    // to 20.
                    Assert.Equal((0, 20), (Statistics.score, Statistics.lives));
                    Play.LeaveLevel();
                }
            });
        }

        [Fact]
        public void AWinAddsTheTimeLivesAndWavesBonusesSavesItsStarsAndNextGoesToTheSelection()
        {
            game.Run(() =>
            {
                using (new KeptSaves())
                {
                    Play.OpenLevel2();
                    Play.StartLevel("2");
                    // an arrow tower beside the path, upgraded with the gold it earns, wins it
                    Play.Tap(251, 201);
                    Play.Tap("0");
                    Play.Tap("EXIT");
                    Play.Tap("Speed");
                    Play.Tap("Speed");
                    Play.Tap("Next");
                    Play.Frames(300);
                    Play.Tap(251, 201);
                    Play.Tap("0");
                    Assert.True(Play.Until("WINLOSS", 6000));
                    // Captured before the name is typed, while the score still lacks the bonuses
                    // that are added afterwards.
                    int score = Statistics.score, lives = Statistics.lives;
                    Play.Type("Bob");
                    Assert.Null(Play.Keyboard.Served);
                    Play.Frames(60);
                    // The time bonus uses integer division: with max_timeBonus - timePlayed = 95
                    // it is 95 / 30 = 3, times 4 = 12. Two lives left give 100, and the last term
                    // is a fixed 180.
                    int[] bonuses = { (Statistics.max_timeBonus - Statistics.timePlayed) / 30 * 4, lives * 50, 6 * 30 };
                    // Each bonus must appear on screen as a word of the form "+ 12".
                    Assert.Superset(bonuses.Select(b => "+ " + b).ToHashSet(), Shown.Words().ToHashSet());
                    Assert.Equal(score + bonuses.Sum(), Statistics.score);
                    Assert.Equal(("Bob", Statistics.score), Best("2"));
                    int stars = LevelProgression.LoadLevelProgression().Find(l => l.ID == "2").achievedStars;
                    // Stars are how many thresholds the final score reaches. A score of 1400 gives
                    // last index 1 (1300), so 2 stars; below 950 the index is -1, so 0 stars.
                    Assert.Equal(Array.FindLastIndex(new[] { 950, 1300, 1650, 1950, 2250 }, s => s <= Statistics.score) + 1, stars);

                    Assert.True(Play.LeaveResults());
                }
            });
        }

        [Fact]
        public void APopUpThatDoesNotCountUpHoldsNoBonus()
        {
            game.Run(() =>
            {
                ValuePopUpManager popUps = new ValuePopUpManager();
                popUps.LoadContent();
                popUps.CreateNewPopUp(new Rectangle(200, 100, 100, 20), 50, 30, Color.Black, true, false, false);
                // Nothing is counting up, so the manager must report no updating pop-up.
                Assert.False(popUps.hasUpdatingPopUp());
            });
        }

        [Fact]
        public void AShortTextAfterALongOneIsShownAtItsOwnScale()
        {
            game.Run(() =>
            {
                FloatingText score = new FloatingText(FloatingText.Alignment.MIDDLE, new Rectangle(200, 100, 60, 20), Game1.font_Sketch, Color.Black, 0f, 1.2f);
                score.Text = "1234567890123";
                // Thirteen characters in a 60-pixel-wide box force the scale below the
                // constructor's 1.2.
                Assert.True(score.scale < 1.2f);
                score.Text = "730";
                // Setting a shorter text must bring the scale back to 1.2 rather than keep the
                // shrunken value.
                Assert.Equal(1.2f, score.scale);
            });
        }
    }
}
