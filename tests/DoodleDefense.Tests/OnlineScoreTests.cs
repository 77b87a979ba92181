/*
 * Tests the online score path. One test uses the local score server fixture to post a rival's
 * score, plays level 1 as a second user and finds both on the global boards of the results and
 * high-score screens. The other captures a post on a raw loopback listener set as the web proxy
 * and checks how the password is sent. Both set the logged-in user and clear or replace it
 * afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Doodle_Defense;
using Doodle_Defense.GameMaterial;
using GameMaterial.HighScores;
using GameMaterial.Miscellaneous;
using Xunit;

namespace DoodleDefense.Tests
{
    [Collection("Game")]
    public class OnlineScoreTests : IClassFixture<ScoreServerFixture>
    {
        readonly GameFixture game;
        readonly ScoreServerFixture server;

        public OnlineScoreTests(GameFixture game, ScoreServerFixture server)
        {
            this.game = game;
            this.server = server;
        }

        [Fact]
        public void ALoggedInPlayersFinishedLevelIsPostedAndShownOnTheGlobalBoards()
        {
            server.Run(game, () =>
            {
                using KeptSaves saves = new KeptSaves();
                try
                {
                    // another player's score, on the server only
                    User.LoggedInUser = new User { ID = server.CreateUser("Rival", "secret1"), UserName = "Rival", Password = "secret1" };
                    ManualResetEventSlim posted = new ManualResetEventSlim();
                    // The rival's score goes straight to the server, with no local save; the wait
                    // blocks up to 20 seconds for the callback.
                    Assert.True(DBManager.DBProcessNewHighScore(new ScoreData("Rival", 99999, 0, 0, 0, 0, -1, 0), "1", (connected, best) => posted.Set()));
                    Assert.True(posted.Wait(TimeSpan.FromSeconds(20)));

                    User.LoggedInUser = new User { ID = server.CreateUser("Scorer", "secret1"), UserName = "Scorer", Password = "secret1" };
                    Play.StartLevel("1");
                    Play.Tap("SKIP");  // skipping the tutorial ends level 1 as a win
                    Assert.True(Play.Until("WINLOSS", 3000));
                    // the local board shows the new score at once; "Uploading highscores..." stays until the server answered
                    Assert.True(Online.Wait(() => Column(534)[0] == "Scorer" && Column(5)[0] == ""), Column(5)[0]);
                    Play.Frames(60);
                    // CHANGETYPE switches the results to the global board, which loads after the
                    // tap, so the test waits for the rival's 99999 to lead.
                    Play.Tap("CHANGETYPE");
                    Assert.True(Online.Wait(() => Column(534)[0] == "Rival"), string.Join(",", Column(534)));
                    // An empty third row on the results shows as two dashes.
                    Assert.Equal(new[] { "Rival", "Scorer", "--" }, Column(534));
                    // The score column is read at x 655 and matches the run's own score.
                    Assert.Equal(new[] { "99999", Statistics.score.ToString(), "--" }, Column(655));

                    Play.LeaveResults();
                    Play.Tap("HIGHSCORES");
                    Play.Until("HIGHSCORES");
                    Play.Frames(60);
                    Play.Tap("CHANGETYPE");
                    Assert.True(Online.Wait(() => Column(257)[0] == "Rival"), string.Join(",", Column(257)));
                    // On the high-score screen an empty row is blank, and only its first three
                    // names are checked.
                    Assert.Equal(new[] { "Rival", "Scorer", "" }, Column(257).Take(3));
                    Play.Tap("CHANGETYPE");  // the screen keeps its board: back to the local one
                }
                finally
                {
                    // Up to three Back taps, each given 120 frames, return from whichever screen a
                    // failed assertion left.
                    for (int i = 0; i < 3 && Play.Screen != "TITLE"; i++)
                    {
                        Play.Back();
                        Play.Until("TITLE", 120);
                    }
                    Play.Frames(60);
                }
            });
        }

        [Fact]
        public void APostedScoreCarriesThePasswordsHashNotThePassword()
        {
            game.Run(() =>
            {
                IWebProxy proxy = WebRequest.DefaultWebProxy;
                TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                // The listener stays open but nothing answers until the test accepts, so the
                // client's request line can be read first.
                listener.Start();
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
                try
                {
                    User.LoggedInUser = new User { ID = 7, UserName = "Scorer", Password = "secret1" };
                    ManualResetEventSlim posted = new ManualResetEventSlim();
                    Assert.True(DBManager.DBProcessNewHighScore(new ScoreData("Scorer", 100, 0, 0, 0, 0, -1, 0), "1", (connected, best) => posted.Set()));
                    string request;
                    System.Threading.Tasks.Task<TcpClient> accepted = listener.AcceptTcpClientAsync();
                    Assert.True(accepted.Wait(TimeSpan.FromSeconds(20)), "the request");
                    using (TcpClient client = accepted.Result)
                    using (NetworkStream stream = client.GetStream())
                    {
                        // Through a proxy the request line carries the whole URL, query included,
                        // so the first line holds the posted fields.
                        request = new StreamReader(stream).ReadLine();
                        // A minimal 200 reply with body true lets the post finish so its callback
                        // sets the event.
                        stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 4\r\nConnection: close\r\n\r\ntrue"));
                    }
                    Assert.True(posted.Wait(TimeSpan.FromSeconds(20)));
                    Assert.DoesNotContain("secret1", request);
                    // The password field must carry the MD5 hash of the password, bounded by the
                    // ampersands around it.
                    Assert.Contains("&password=" + MiscHelper.CalculateMD5Hash("secret1") + "&", request);
                }
                finally
                {
                    // The login and the proxy are undone even when an assertion fails.
                    User.LoggedInUser = null;
                    listener.Stop();
                    WebRequest.DefaultWebProxy = proxy;
                }
            });
        }

        // the active screen's texts in the column starting at x, top to bottom
        static string[] Column(int x) => Shown.Texts().Where(t => t.boundingBox.X == x).Select(t => t.Text).ToArray();
    }
}
