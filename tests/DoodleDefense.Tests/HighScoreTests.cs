/*
 * Tests the local high-score store, its screen and the score server's failure path, each run on
 * the game's thread through the shared game fixture. Scores go through the HighScores singleton in
 * the order the store needs: open and load the file, add, then close and unload it. Tests that
 * write scores use WithNoScoresYet, which also clears the singleton's four record flags
 * afterwards, since that shared state would carry into later tests. Screen assertions read drawn
 * texts at fixed pixel points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Doodle_Defense;
using GameMaterial.HighScores;
using Graphics.ScreenManager;
using Xunit;

namespace DoodleDefense.Tests
{
    [Collection("Game")]
    public class HighScoreTests
    {
        readonly GameFixture game;

        public HighScoreTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void ScoresAreRankedBestFirstKeepingFiveForALevelAndTenForAnExtraMode()
        {
            WithNoScoresYet(() =>
            {
                // The eleven scores come in shuffled, so the order checked below must come from
                // the store's ranking; each goes to level 7 and to survival.
                foreach (int score in new[] { 30, 110, 10, 70, 50, 90, 20, 100, 40, 80, 60 })
                {
                    Add("7", score);
                    Add("SURVIVAL", score);
                }
                // A level keeps its five best, 110 down to 70; survival keeps ten, so only 10 is
                // dropped.
                Assert.Equal(new[] { 110, 100, 90, 80, 70 }, Scores("7"));
                Assert.Equal(new[] { 110, 100, 90, 80, 70, 60, 50, 40, 30, 20 }, Scores("SURVIVAL"));
            });
        }

        [Fact]
        public void TheBestsAreKeptAndFlaggedOnlyWhenBeaten()
        {
            HighScores store = HighScores.GetInstance();
            WithNoScoresYet(() =>
            {
                // Score 500 with time 900, damage 4000, dps 40 and path 30 sets the first bests.
                Add("7", 500, 900, 4000, 40, 30);
                store.top_timeAchieved = store.top_damageAchieved = store.top_dpsAchieved = store.top_pathAchieved = false;  // as the results screen does once shown
                Add("7", 100, 1200, 3000, 40, 45);
                // Against the first run, time 1200 beats 900 and path 45 beats 30, damage 3000
                // falls short and dps 40 only ties, so a tie raises no flag.
                Assert.Equal((true, false, false, true), (store.top_timeAchieved, store.top_damageAchieved, store.top_dpsAchieved, store.top_pathAchieved));
                // The stored bests are read between an open and a close, as Add does.
                store.OpenAndLoadFile();
                LevelHSEntry level = store.GetLevelData("7");
                store.CloseAndUnloadFile();
                Assert.Equal((1200, 4000, 40, 45), (level.top_time, level.top_TotalDmg, level.top_avgDPS, level.top_longestPath));
            });
        }

        [Fact]
        public void TheHighScoreScreenShowsEachLevelsScoresAndCyclesThroughTheLevels()
        {
            WithNoScoresYet(() =>
            {
                Add("1", 500, 900, 4000, 40, 30);
                Add("1", 730, 600, 3000, 30, 20);
                Add("SURVIVAL", 2000);
                // its content unloaded and loaded again leaves one table, not two
                ScreenManager.UnLoadScreen("HIGHSCORES");
                ScreenManager.LoadScreensContent("HIGHSCORES");
                Play.Tap("HIGHSCORES");
                Play.Until("HIGHSCORES");
                Play.Frames(60);
                try
                {
                    // The title is level 1; each row reads rank, name and score, best first, and
                    // the third row shows only its rank since just two scores exist.
                    Assert.Equal(("1", "1 P730 730", "2 P500 500", "3  "), (At(400, 125), Row(0), Row(1), Row(2)));
                    // The four stats are level 1's bests: time 900 over 600 shows as 0:30, then
                    // damage 4000, dps 40 and path 30.
                    Assert.Equal("0:30 4000 40 30", At(573, 422) + " " + At(573, 458) + " " + At(711, 422) + " " + At(711, 458));
                    Play.Tap("LEFTBUTTON");
                    Play.Frames(30);
                    Assert.Equal(("SURVIVAL", "1 P2000 2000"), (At(400, 125), Row(0)));
                    Play.Tap("RIGHTBUTTON");
                    Play.Frames(30);
                    Assert.Equal(("1", "1 P730 730"), (At(400, 125), Row(0)));
                }
                finally
                {
                    Play.Back();
                    Play.Until("TITLE");
                    Play.Frames(60);
                }
            });
        }

        [Fact]
        public void AFailedServerRequestStillReachesTheCallersCallback()
        {
            game.Run(() =>
            {
                IWebProxy proxy = WebRequest.DefaultWebProxy;
                DBManager.GetHighScoresDelegate callback = DBManager.GetHighscoresCallback;
                // Binding port 0 gets a free loopback port; stopping the listener before any
                // request means the proxy on that port refuses every connection.
                TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
                listener.Stop();
                try
                {
                    ManualResetEventSlim answered = new ManualResetEventSlim();
                    List<ScoreData> scores = new List<ScoreData>();
                    Assert.True(DBManager.DBTryGetHighScores("1", 10, 0, list => { scores = list; answered.Set(); }));
                    Assert.True(answered.Wait(TimeSpan.FromSeconds(20)), "the scores' callback");
                    // A failed request still calls back, with a null list.
                    Assert.Null(scores);

                    int userID = -1;
                    answered.Reset();
                    Assert.True(DBManager.LoginUser("Doodler", "secret", id => { userID = id; answered.Set(); }));
                    Assert.True(answered.Wait(TimeSpan.FromSeconds(20)), "the next request is made and answered");
                    // The login made after the failure is answered as well, with ID 0 and the
                    // connection message.
                    Assert.Equal((0, "Failed to connect to server"), (userID, DBManager._LastMessageReceived));
                }
                finally
                {
                    WebRequest.DefaultWebProxy = proxy;
                    DBManager.GetHighscoresCallback = callback;
                }
            });
        }

        // runs the body on the game's thread with an empty local high-score file, then puts the file back
        void WithNoScoresYet(Action body)
        {
            game.Run(() =>
            {
                using (new KeptSaves())
                {
                    try
                    {
                        body();
                    }
                    finally
                    {
                        HighScores store = HighScores.GetInstance();
                        // These record flags live on the singleton, so they are cleared for the
                        // next test whether or not the body passed.
                        store.top_timeAchieved = store.top_damageAchieved = store.top_dpsAchieved = store.top_pathAchieved = false;
                    }
                }
            });
        }

        // stores a finished level's score as the results screen does (no one is logged in, so nothing is uploaded)
        static void Add(string level, int score, int time = 0, int damage = 0, int dps = 0, int path = 0)
        {
            HighScores store = HighScores.GetInstance();
            Assert.True(store.OpenAndLoadFile());
            // AddNewHighScore returns false here; naming each entry P plus its score lets the
            // table rows be checked against their scores.
            Assert.False(store.AddNewHighScore(new ScoreData("P" + score, score, time, damage, dps, path, -1, 0), level, success => { }));
            store.CloseAndUnloadFile();
        }

        static int[] Scores(string level) => SaveFile.Scores(level).Select(s => s.score).ToArray();

        // the high-score table's texts at a point: rank, name and score of a row
        static string At(int x, int y) => Shown.Texts().Single(t => t.boundingBox.Contains(x, y)).Text;

        /// <summary>
        /// Row i is read at y 189 plus 21 per row, so row 2 at y 231, from the columns at x 200,
        /// 280 and 600.
        /// </summary>
        static string Row(int i) => At(200, 189 + 21 * i) + " " + At(280, 189 + 21 * i) + " " + At(600, 189 + 21 * i);
    }
}
