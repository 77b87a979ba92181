/*
 * Sends account and high-score requests to one score server as HTTP GET calls with query strings,
 * and hands the replies to callbacks. Each public request method returns early if it has no
 * callback, checks its inputs, builds the query, records the request kind in _LastRequest, passes
 * the URL to MakeRequestToHttp and stores the callback in a static field. If it cannot make the
 * request, it calls the callback at once with a failure value. ServerResponseReceived reads the
 * raw reply from _LastMessageReceived, picks the case from _LastRequest and converts the text for
 * that callback. All of this state is static and holds one request kind at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using Doodle_Defense.GameMaterial;
using GameMaterial.HighScores;
using Java.Lang;

namespace Doodle_Defense
{
    public partial class DBManager
    {
        #region Server Constants

        /// <summary>
        /// Base address. Each request adds a page path and a query string to it.
        /// </summary>
        private const string DATABASE_REQUEST_URL = "http://scores.example/";
        /// <summary>
        /// Seconds after which a request that is still pending no longer blocks a new one in
        /// MakeRequestToHttp.
        /// </summary>
        private const int TIMEOUT_TIME = 15;

        #endregion

        #region Helper Variables
        /// <summary>
        /// UTC time of the last request that was sent. Its default value is DateTime.MinValue, so
        /// the first timeout check always passes.
        /// </summary>
        private static DateTime _LastRequestTime;
        /// <summary>
        /// Tells ServerResponseReceived how to read the reply. Each case sets it back to NONE
        /// before handling it.
        /// </summary>
        private static LastRequest _LastRequest = LastRequest.NONE;
        /// <summary>
        /// Raw reply text that ServerResponseReceived parses. MakeRequestToHttp clears it to empty
        /// when it sends a request.
        /// </summary>
        public static string _LastMessageReceived = string.Empty;
        /// <summary>
        /// True from the moment a request is sent. In this class it is cleared only when
        /// TIMEOUT_TIME has passed since the last send.
        /// </summary>
        private static bool _WasRequestMade = false;

        #endregion

        #region Public Access Helpers

        public static object LoginExistingUser { get; internal set; }

        #endregion

        #region Response Received

        /// <summary>
        /// Each case resets _LastRequest to NONE first, so a second call for the same reply falls
        /// through the switch and does nothing. Replies longer than 50 characters are replaced with
        /// a fixed failure message before the callback runs.
        /// </summary>
        static void ServerResponseReceived()
        {
            switch (_LastRequest)
            {
                case LastRequest.ISUSERUNIQUE:

                    _LastRequest = LastRequest.NONE;

                    bool isunique = false;

                    if (UserUniqueCallback != null)
                    {
                        bool connectionEstablished = false;

                        if (!string.IsNullOrEmpty(_LastMessageReceived))
                        {
                            // bool.TryParse ignores case, so "True" gives true. Any text other
                            // than true or false leaves isunique false.
                            if (bool.TryParse(_LastMessageReceived, out isunique))
                            {
                                connectionEstablished = true;
                            }
                            else
                            {
                                isunique = false;
                            }
                        }

                        if (_LastMessageReceived.Length > 50)
                        {
                            _LastMessageReceived = "Failed to connect to server";
                        }


                        UserUniqueCallback(isunique);
                        // The stored callback is cleared after use, so it runs once for each
                        // request.
                        UserUniqueCallback = null;
                    }

                    break;
                case LastRequest.LOGINUSER:

                    _LastRequest = LastRequest.NONE;

                    int userid = 0;
                    if (UserLogginCallback != null)
                    {
                        if (!string.IsNullOrEmpty(_LastMessageReceived))
                        {
                            // If parsing fails, userid is 0. For example, "42" gives 42, and "" or
                            // "abc" gives 0.
                            int.TryParse(_LastMessageReceived, out userid);
                        }

                        if (_LastMessageReceived.Length > 50)
                        {
                            _LastMessageReceived = "Failed to connect to server";
                        }


                        UserLogginCallback(userid);
                        UserLogginCallback = null;
                    }

                    break;
                case LastRequest.CREATENEWUSER:

                    _LastRequest = LastRequest.NONE;

                    if (CreateUserCallback != null)
                    {
                        // The -1 survives only for an empty reply, because int.TryParse sets the
                        // value to 0 when it fails. For example, "" gives -1, "abc" gives 0 and
                        // "7" gives 7.
                        int attempt = -1;
                        if (!string.IsNullOrEmpty(_LastMessageReceived))
                        {
                            int.TryParse(_LastMessageReceived, out attempt);
                        }
                        if (_LastMessageReceived.Length > 50)
                        {
                            _LastMessageReceived = "Failed to connect to server";
                        }
                        CreateUserCallback(attempt);
                        CreateUserCallback = null;
                    }

                    break;
                case LastRequest.PROCESSNEWSCORE:

                    _LastRequest = LastRequest.NONE;

                    if (ProcessHighScoreCallback != null)
                    {
                        bool isNewHighScore = false;
                        bool establishedConnection = false;

                        if (!string.IsNullOrEmpty(_LastMessageReceived))
                        {
                            // establishedConnection is true only for a reply that parses as a
                            // bool, so the callback can tell a bad or missing reply from "not a
                            // new high score". For example, "False" gives (true, false) and ""
                            // gives (false, false).
                            if (bool.TryParse(_LastMessageReceived, out isNewHighScore))
                            {
                                establishedConnection = true;
                            }
                            else
                            {
                                isNewHighScore = false;
                            }
                        }

                        if (_LastMessageReceived.Length > 50)
                        {
                            _LastMessageReceived = "Failed to connect to server";
                        }

                        ProcessHighScoreCallback(establishedConnection, isNewHighScore);
                    }

                    break;
                case LastRequest.GETHIGHSCORES:

                    _LastRequest = LastRequest.NONE;

                    if (GetHighscoresCallback != null)
                    {

                        List<ScoreData> sentValues = new List<ScoreData>();

                        if (!string.IsNullOrEmpty(_LastMessageReceived))
                        {
                            //convert the data into values
                            using (TextReader readertext = new StringReader(_LastMessageReceived))
                            using (XmlReader xmlreader = XmlReader.Create(readertext, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                            {
                                // The XML list is deserialized with DTDs ignored and no resolver,
                                // so outside documents are never loaded while parsing.
                                sentValues = (List<ScoreData>)(new XmlSerializer(typeof(List<ScoreData>)).Deserialize(xmlreader));
                            }
                        }

                        // An empty reply gives an empty list. The failure path in
                        // DBTryGetHighScores passes null instead.
                        GetHighscoresCallback(sentValues);
                    }
                    break;

            }
        }

        #endregion

        #region Public Request methods

        /// <summary>
        /// Determine if the passed username is unique.  Pass back values with register uniqueness callback
        /// </summary>
        /// <param name="username">username or email to lookup</param>
        /// <returns></returns>
        public static bool UserDataIsUnique(string username, string email, string deviceID, UserUniqueDelegate uniqueusercallback)
        {
            // Returns true once the URL has been handed to MakeRequestToHttp. That call may skip
            // sending while an earlier request is still pending, but _LastRequest and the callback
            // are replaced anyway.
            bool returnVal = false;

            if (uniqueusercallback == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(email))
            {
                // An empty email becomes a fixed marker, so the email parameter is always sent.
                email = "IGNORETHISPLEASE";
            }

            // Without a username and a device id, no request is made and the callback gets false.
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(deviceID))
            {
                try
                {
                    List<string> data = new List<string>();
                    // Values are escaped with Uri.EscapeDataString, and every later part starts
                    // with '&'. For inputs "a", "b@c" and "d" this builds
                    // "username=a&email=b%40c&deviceid=d".
                    data.Add("username=" + Uri.EscapeDataString(username));

                    if (!string.IsNullOrEmpty(email))
                    {
                        data.Add("&email=" + Uri.EscapeDataString(email));
                    }

                    if (!string.IsNullOrEmpty(deviceID))
                    {
                        data.Add("&deviceid=" + Uri.EscapeDataString(deviceID));
                    }

                    string postData = string.Empty;
                    foreach (string val in data)
                    {
                        postData += val;
                    }

                    // Recorded before the request goes out, so the reply handling knows which case
                    // to run.
                    _LastRequest = LastRequest.ISUSERUNIQUE;

                    MakeRequestToHttp(DATABASE_REQUEST_URL + "UserManagement/IsUserUnique.aspx?" + postData);

                    UserUniqueCallback = uniqueusercallback;

                    returnVal = true;
                }
                catch (System.Exception e)
                {
                    // drop to failure condition
                }
            }

            // if connection failure simply return with the csllback
            if (!returnVal && uniqueusercallback != null)
            {
                // The callback runs at once, on the calling thread, with false.
                uniqueusercallback(false);
            }

            return returnVal;
        }

        /// <summary>
        /// Determine if the username and password are valid.  On success passes the user id back with the callback.
        /// </summary>
        /// <param name="username">Username or email for Login</param>
        /// <param name="password">Unhashed password</param>
        /// <returns></returns>
        public static bool LoginUser(string username, string password, UserLogginDelegate userlogincallback)
        {
            // On the failure path the callback gets -1, while an unreadable reply gives it 0
            // through ServerResponseReceived.
            bool returnVal = false;

            if (userlogincallback == null)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                try
                {
                    List<string> data = new List<string>();
                    data.Add("username=" + Uri.EscapeDataString(username));
                    data.Add("&password=" + Uri.EscapeDataString(password));

                    string postData = string.Empty;
                    foreach (string val in data)
                    {
                        postData += val;
                    }

                    _LastRequest = LastRequest.LOGINUSER;

                    MakeRequestToHttp(DATABASE_REQUEST_URL + "UserManagement/LoginUser.aspx?" + postData);

                    UserLogginCallback = userlogincallback;

                    returnVal = true;
                }
                catch (System.Exception e)
                {
                    // drop to failure condition
                }
            }

            // if connection failure simply return with the csllback
            if (!returnVal && userlogincallback != null)
            {
                userlogincallback(-1);
            }

            return returnVal;
        }

        /// <summary>
        /// Determines if a new account is able to be created
        /// </summary>
        /// <param name="username">Username (required)</param>
        /// <param name="password">Unhashed password (required)</param>
        /// <param name="email">Email (optional)</param>
        /// <param name="deviceID">Unhashed DeviceID (optional)</param>
        /// <returns></returns>
        public static bool TryCreateNewUser(string username, string password, string email, string deviceID, CreateUserDelegate createusercallback)
        {
            bool returnVal = false;

            if (createusercallback == null)
            {
                return false;
            }

            // Username and password are required. Email and device id are added only when they are
            // not empty.
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                try
                {
                    List<string> data = new List<string>();
                    data.Add("username=" + Uri.EscapeDataString(username));
                    data.Add("&password=" + Uri.EscapeDataString(password));

                    if (!string.IsNullOrEmpty(email))
                    {
                        data.Add("&email=" + Uri.EscapeDataString(email));
                    }

                    if (!string.IsNullOrEmpty(deviceID))
                    {
                        data.Add("&deviceid=" + Uri.EscapeDataString(deviceID));
                    }

                    string postData = string.Empty;
                    foreach (string val in data)
                    {
                        postData += val;
                    }

                    _LastRequest = LastRequest.CREATENEWUSER;

                    MakeRequestToHttp(DATABASE_REQUEST_URL + "UserManagement/CreateUser.aspx?" + postData);

                    CreateUserCallback = createusercallback;

                    returnVal = true;

                }
                catch (System.Exception e)
                {
                    // drop to failure condition
                }
            }

            // if connection failure simply return with the csllback
            if (!returnVal && createusercallback != null)
            {
                // -1 here means no request was made. A reply that is not a number reaches the
                // callback as 0.
                createusercallback(-1);
            }

            return returnVal;
        }

        /// <summary>
        /// Does a database lookup for new highscores. Passes the result back with the callback.
        /// </summary>
        /// <param name="data">Current high score data</param>
        /// <param name="levelID">The levelID that will be checked against</param>
        /// <returns></returns>
        public static bool DBProcessNewHighScore(ScoreData data, string levelID, ProcessedHighScoreDelegate processcallback)
        {
            // Needs a logged-in user with a non-empty name and an ID above 0, and a non-empty
            // levelID. Otherwise the callback gets (false, false).
            bool returnVal = false;

            if (processcallback == null)
            {
                return false;
            }

            if (User.LoggedInUser != null)
            {
                string username = User.LoggedInUser.UserName;
                int id = User.LoggedInUser.ID;

                if (!string.IsNullOrEmpty(username) && id > 0 && !string.IsNullOrEmpty(levelID))
                {
                    try
                    {
                        List<string> dataset = new List<string>();

                        string password = User.LoggedInUser.Password;
                        // A password whose length is not 32 goes through
                        // MiscHelper.CalculateMD5Hash. One of exactly 32 characters is sent as
                        // stored.
                        if (!string.IsNullOrEmpty(password) && password.Length != 32)
                        {
                            password = MiscHelper.CalculateMD5Hash(password);
                        }

                        // The authentication value hashes the password text with the user ID
                        // appended. For ID 12, the input is the password followed by "12".
                        string authentication = MiscHelper.CalculateMD5Hash(password + User.LoggedInUser.ID);

                        //User information
                        dataset.Add("authentication=" + authentication);
                        dataset.Add("&password=" + password);
                        dataset.Add("&playerid=" + User.LoggedInUser.ID);
                        dataset.Add("&levelID=" + levelID);

                        //Score Information
                        dataset.Add("&score=" + data.score);
                        // Score fields are added as their default string forms, without escaping.
                        dataset.Add("&platformID=" + data.platformID);
                        dataset.Add("&elapsedTime=" + data.time);
                        dataset.Add("&totalDamage=" + data.totalDmg);
                        dataset.Add("&averageDPS=" + data.averageDPS);
                        dataset.Add("&longestPath=" + data.longestPath);

                        string postData = string.Empty;
                        foreach (string val in dataset)
                        {
                            postData += val;
                        }

                        _LastRequest = LastRequest.PROCESSNEWSCORE;

                        MakeRequestToHttp(DATABASE_REQUEST_URL + "HighScoreManagement/PostNewHighScore.aspx?" + postData);

                        ProcessHighScoreCallback = processcallback;

                        returnVal = true;
                    }
                    catch (System.Exception e)
                    {
                        // drop to failure condition
                    }
                }
            }

            // if connection failure simply return with the csllback
            if (!returnVal && processcallback != null)
            {
                processcallback(false, false);
            }

            return returnVal;
        }

        public delegate void GetHighScoresDelegate(List<ScoreData> sentValue);

        /// <summary>
        /// Needs a non-empty level and an amount above 0. startIndex is not checked. For example,
        /// ("3", 10, 0) builds "level=3&amp;amount=10&amp;startIndex=0".
        /// </summary>
        public static bool DBTryGetHighScores(string level, int amount, int startIndex, GetHighScoresDelegate gethighscorescallback)
        {
            bool returnVal = false;

            if (gethighscorescallback == null)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(level) && amount > 0)
            {
                try
                {
                    List<string> data = new List<string>();
                    data.Add("level=" + level);
                    data.Add("&amount=" + amount);
                    data.Add("&startIndex=" + startIndex);

                    string postData = string.Empty;
                    foreach (string val in data)
                    {
                        postData += val;
                    }

                    _LastRequest = LastRequest.GETHIGHSCORES;

                    MakeRequestToHttp(DATABASE_REQUEST_URL + "HighScoreManagement/GetHighScores.aspx?" + postData);

                    GetHighscoresCallback = gethighscorescallback;

                    returnVal = true;
                }
                catch (System.Exception e)
                {
                    // drop to failure condition
                }
            }

            // if connection failure simply return with the csllback
            if (!returnVal && gethighscorescallback != null)
            {
                // The failure path passes null, not an empty list.
                gethighscorescallback(null);
            }

            return returnVal;

        }

        #endregion

        #region HTTP Server Request helper

        /// <summary>
        /// Sends only if no request is pending or the last one is more than TIMEOUT_TIME seconds
        /// old. For example, with a request sent at 0 s, a call at 5 s sends nothing, a call at
        /// exactly 15 s sends nothing, and a call at 16 s resets the flag and sends.
        /// </summary>
        private static void MakeRequestToHttp(string site)
        {
            if ((DateTime.UtcNow - _LastRequestTime).TotalSeconds > TIMEOUT_TIME)
            {
                _WasRequestMade = false;
            }

            if (!_WasRequestMade)
            {
                // The old reply is cleared before sending, so text from the previous request is
                // not read as this one's reply.
                _LastMessageReceived = string.Empty;
                _LastRequestTime = DateTime.UtcNow;
                _WasRequestMade = true;

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(site);
                request.Method = "GET";

                // The request is started asynchronously, and the request object is passed as the
                // state to Response_Completed.
                request.BeginGetResponse(new AsyncCallback(Response_Completed), request);
            }
        }
        #endregion

        #region Enumerators and Delegates

        public delegate void UserLogginDelegate(int sentValue);
        public delegate void CreateUserDelegate(int sentvalue);
        public delegate void UserUniqueDelegate(bool sentValue);
        public delegate void ProcessedHighScoreDelegate(bool establishedConnection, bool sentValue);

        /// <summary>
        /// There is one static slot per request kind, so a new request of the same kind replaces
        /// the callback of the earlier one.
        /// </summary>
        public static UserLogginDelegate UserLogginCallback;               //user login callback
        public static CreateUserDelegate CreateUserCallback;            //user creation callback
        public static UserUniqueDelegate UserUniqueCallback;             //user uniqueness callback
        public static ProcessedHighScoreDelegate ProcessHighScoreCallback;   //process new highscore callback
        public static GetHighScoresDelegate GetHighscoresCallback;       //get available highscores for level callback

        private enum LastRequest
        {
            NONE,
            ISUSERUNIQUE,
            LOGINUSER,
            CREATENEWUSER,
            PROCESSNEWSCORE,
            GETHIGHSCORES
        }

        #endregion

    }
}
