using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Doodle_Defense.GameMaterial;
using Graphics.Settings;
using Xunit;

namespace DoodleDefense.Tests
{
    /// <summary>
    /// Tests in the "Game" collection share GameFixture and run one at a time.
    /// </summary>
    [Collection("Game")]
    public class AccountTests : IClassFixture<ScoreServerFixture>
    {
        readonly GameFixture game;
        readonly ScoreServerFixture server;

        public AccountTests(GameFixture game, ScoreServerFixture server)
        {
            this.game = game;
            this.server = server;
        }

        // the user screen's message line
        static string Message => Shown.Texts().FirstOrDefault(t => t.boundingBox.Y == 455)?.Text;

        [Fact]
        public void ANewAccountIsMadeOnTheServerAndLoggedIn()
        {
            InUserScreen(() =>
            {
                Submit("CreateNew", "Doodler", "secret1");
                // If the wait runs out, the failure shows the message on screen.
                Assert.True(Online.Wait(() => Play.Screen == "TITLE"), Message);
                Assert.True(User.LoggedInUser.ID > 0);
                // Both the name and the password as typed are saved as the last known user.
                Assert.Equal(("Doodler", "Doodler", "secret1"), (User.LoggedInUser.UserName, GameSettings.lastKnown_username, GameSettings.lastKnown_password));
            });
        }

        [Fact]
        public void ATakenNameAndAWrongPasswordAreRefused()
        {
            // The account is made as "Taken" and the new one is tried as "taken", which the test
            // expects to be refused.
            server.CreateUser("Taken", "secret1");
            InUserScreen(() =>
            {
                Submit("CreateNew", "taken", "secret2");
                Assert.True(Online.Wait(() => Message == "false"), Message);  // the server's answer to "is it unique?", shown as it is
                Submit("Login", "Taken", "secret2");
                Assert.True(Online.Wait(() => Message == "Invalid username or password"), Message);
                Assert.Null(User.LoggedInUser);
            });
        }

        [Fact]
        public void APasswordWithTheURLsOwnSignsLogsIn()
        {
            // The signs &, # and + have their own meaning in a URL, so this checks that such a
            // password still logs in.
            server.CreateUser("Signs", "a&b#c+d");
            InUserScreen(() =>
            {
                Submit("Login", "Signs", "a&b#c+d");
                Assert.True(Online.Wait(() => Play.Screen == "TITLE"), Message);
                Assert.Equal("Signs", User.LoggedInUser.UserName);
            });
        }

        [Fact]
        public void AnAccountLogsInWithItsPasswordAndTheSavedOneByItself()
        {
            server.CreateUser("Returner", "secret1");
            InUserScreen(() =>
            {
                Submit("Login", "Returner", "secret1");
                Assert.True(Online.Wait(() => Play.Screen == "TITLE"), Message);
                Assert.Equal(("Returner", "Returner"), (User.LoggedInUser.UserName, GameSettings.lastKnown_username));

                // as in the next run: no one is logged in, the user screen logs the saved user in as it fades in, at the game's pace
                User.LoggedInUser = null;
                // With no user logged in, opening the user screen is expected to log in the saved
                // user by itself.
                Play.Tap("USER");
                Assert.True(Online.Wait(() => User.LoggedInUser != null && Play.Screen == "TITLE"), Message);
                Assert.Equal("Returner", User.LoggedInUser.UserName);
            });
        }

        // types the name and password into the log-in fields (Login) or the new account's (CreateNew) and taps the button
        static void Submit(string button, string name, string password)
        {
            int y = button == "Login" ? 102 : 297;
            Play.Tap(400, y);
            Play.Type(name);
            // In both forms the password field is 64 pixels below the name field.
            Play.Tap(400, y + 64);
            Play.Type(password);
            Play.Tap(button);
        }

        void InUserScreen(Action body)
        {
            server.Run(game, () => Play.InUserScreen(body));
        }
    }

    /// <summary>The score server stand-in, run from its build as its own process on a free port.</summary>
    public sealed class ScoreServerFixture : IDisposable
    {
        readonly Process process;
        readonly string url;

        public ScoreServerFixture()
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ScoreServer.dll"));
            // Port 0 lets the listener pick a free port; the one chosen is read back from the
            // server's first output line.
            start.ArgumentList.Add("0");
            process = Process.Start(start);
            // This blocks until the server prints its listening line.
            url = process.StandardOutput.ReadLine().Split(' ').Last();  // "ScoreServer listening on http://127.0.0.1:PORT/"
        }

        /// <summary>Makes an account on the server as the game does (the password hashed by the game); its user id.</summary>
        public int CreateUser(string name, string password)
        {
            using HttpClient client = new HttpClient();
            return int.Parse(client.GetStringAsync(url + "UserManagement/CreateUser.aspx?username=" + name + "&password=" + MiscHelper.CalculateMD5Hash(password)).Result);
        }

        /// <summary>
        /// Runs a test's body on the game's thread with the game reaching this server as its proxy; then logs out and puts
        /// back the proxy, the saved user and the initial upload flag.
        /// </summary>
        public void Run(GameFixture game, Action body)
        {
            game.Run(() =>
            {
                IWebProxy proxy = WebRequest.DefaultWebProxy;
                (string name, string password, bool uploaded) = (GameSettings.lastKnown_username, GameSettings.lastKnown_password, GameSettings.initialUploadDone);
                WebRequest.DefaultWebProxy = new WebProxy(url);
                try
                {
                    body();
                }
                finally
                {
                    User.LoggedInUser = null;
                    GameSettings.SetInitialUploadDone(uploaded, false);
                    GameSettings.SetLastKnownUser(name, password, true);
                    WebRequest.DefaultWebProxy = proxy;
                }
            });
        }

        public void Dispose()
        {
            // The server accepts connections in an endless loop, so its process has to be killed.
            process.Kill();
            process.Dispose();
        }
    }

    static class Online
    {
        /// <summary>Steps frames at the game's pace (30 a second) until done, as the server's answers come on their own threads.</summary>
        public static bool Wait(Func<bool> done)
        {
            // At most 300 frames of 33 ms, about 10 seconds. done is checked once more after the
            // loop, so success on the last frame still counts.
            for (int i = 0; i < 300 && !done(); i++)
            {
                Play.Frames(1);
                Thread.Sleep(33);
            }
            return done();
        }
    }
}
