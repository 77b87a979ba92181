using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml.Serialization;
using Doodle_Defense;
using Doodle_Defense.GameMaterial;
using Graphics.Settings;

namespace GameMaterial.HighScores
{
    /// <summary>
    /// The local high scores: one LevelHSEntry per level, saved in isolated storage.
    /// The new scores of a logged in user are sent to the server, one request at a time.
    /// </summary>
    public class HighScores
    {
        #region Member Fields

        private const string FILE_LOCATION = "DDHighScores.xml";

        private static readonly HighScores _Instance = new HighScores();

        public static bool NothingToUploadInitially = true;
        public static string LastError = string.Empty;

        public readonly int smallScoreCount = 5;    //scores kept for a numbered level
        public readonly int largeScoreCount = 10;   //scores kept for an extra mode

        public bool top_timeAchieved, top_damageAchieved, top_dpsAchieved, top_pathAchieved;

        private List<LevelHSEntry> _AllData;        //the loaded file, null when unloaded

        //level id and score of every score waiting to be uploaded
        private ConcurrentQueue<KeyValuePair<string, ScoreData>> _UploadQueue = new ConcurrentQueue<KeyValuePair<string, ScoreData>>();
        private volatile bool _Uploading = false;
        private UploadDoneDelegate _UploadDoneCallback;

        public delegate void UploadDoneDelegate(bool success);

        #endregion

        public static HighScores GetInstance()
        {
            return _Instance;
        }

        #region File

        public bool OpenAndLoadFile()
        {
            try
            {
                using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // A missing file loads as an empty list and a failed read leaves null.
                    _AllData = new List<LevelHSEntry>();

                    if (storage.FileExists(FILE_LOCATION))
                    {
                        using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(FILE_LOCATION, FileMode.Open, FileAccess.Read, storage))
                        {
                            _AllData = (List<LevelHSEntry>)new XmlSerializer(typeof(List<LevelHSEntry>)).Deserialize(fileStream);
                        }
                    }
                }
            }
            catch (Exception)
            {
                _AllData = null;
            }

            return _AllData != null;
        }

        public void CloseAndUnloadFile()
        {
            _AllData = null;
        }

        #endregion

        #region Scores

        public List<LevelHSEntry> GetAllHSData()
        {
            return _AllData;
        }

        public LevelHSEntry GetLevelData(string levelID)
        {
            return _AllData.Find(level => level.LevelID == levelID);
        }

        /// <summary>
        /// The scores of the level, best first (null if it has none).
        /// </summary>
        public List<ScoreData> GetHSDataForMode(string levelID)
        {
            return GetLevelData(levelID).scores;
        }

        /// <summary>
        /// Ranks the score into its level, keeps the best ones and the level's best stats and saves the file.
        /// When a user is logged in the score is also uploaded and the callback told when it is done.
        /// </summary>
        /// <returns>true if an upload was started</returns>
        public bool AddNewHighScore(ScoreData data, string levelID, UploadDoneDelegate uploadcallback)
        {
            // The file must be loaded first, because _AllData is null when unloaded.
            int index = _AllData.FindIndex(level => level.LevelID == levelID);
            LevelHSEntry entry = index < 0 ? new LevelHSEntry { LevelID = levelID, scores = new List<ScoreData>() } : _AllData[index];

            entry.scores.Add(data);
            // Level ids of up to three characters keep 5 scores and longer ids keep 10. The new
            // score is ranked before trimming, so one worse than all the kept scores is dropped
            // here but still counts for the top stats and is still uploaded.
            entry.scores = MiscHelper.SortList(entry.scores).Take(levelID.Length <= 3 ? smallScoreCount : largeScoreCount).ToList();

            if (data.time > entry.top_time)
                entry.Set_TopTime(data.time);
            if (data.totalDmg > entry.top_TotalDmg)
                entry.Set_TopDmg(data.totalDmg);
            if (data.averageDPS > entry.top_avgDPS)
                entry.Set_TopDPS(data.averageDPS);
            if (data.longestPath > entry.top_longestPath)
                entry.Set_TopPath(data.longestPath);

            if (index < 0)
                _AllData.Add(entry);
            else
                _AllData[index] = entry;

            // A failed save is ignored, so the score stays in memory and is still uploaded.
            try
            {
                using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
                using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(FILE_LOCATION, FileMode.Create, FileAccess.Write, storage))
                {
                    new XmlSerializer(typeof(List<LevelHSEntry>)).Serialize(fileStream, _AllData);
                }
            }
            catch (Exception)
            {
            }

            if (User.LoggedInUser == null)
                return false;

            // A later call replaces this callback, so only the latest caller is told when the
            // queue empties.
            _UploadDoneCallback = uploadcallback;
            QueueUpload(levelID, data);
            return true;
        }

        #endregion

        #region Upload

        /// <summary>
        /// Uploads the scores made on this device before the first log in, once.
        /// </summary>
        /// <returns>false if the local scores can not be read</returns>
        public bool InitialUpload(UploadDoneDelegate uploadcallback)
        {
            // This is reset on every call, so it stays true when the initial upload was already
            // done.
            NothingToUploadInitially = true;

            if (!GameSettings.initialUploadDone)
            {
                if (!OpenAndLoadFile())
                    return false;

                _UploadDoneCallback = uploadcallback;
                foreach (LevelHSEntry level in _AllData)
                {
                    foreach (ScoreData score in level.scores)
                    {
                        QueueUpload(level.LevelID, score);
                        NothingToUploadInitially = false;
                    }
                }

                // The file is unloaded even if it was loaded before this call.
                CloseAndUnloadFile();
            }

            return true;
        }

        /// <summary>
        /// Sends the next waiting score once the server answered the last one.
        /// </summary>
        public void Update()
        {
            KeyValuePair<string, ScoreData> next;
            // The score is only peeked, not removed, so it stays at the head until the server
            // answers, and _Uploading keeps a second request from starting meanwhile.
            if (!_Uploading && _UploadQueue.TryPeek(out next))
            {
                _Uploading = true;
                DBManager.DBProcessNewHighScore(next.Value, next.Key, ScoreProcessed);
            }
        }

        private void QueueUpload(string levelID, ScoreData data)
        {
            data.platformID = MiscHelper.GetPlatformID();
            _UploadQueue.Enqueue(new KeyValuePair<string, ScoreData>(levelID, data));
        }

        private void ScoreProcessed(bool establishedConnection, bool isNewHighScore)
        {
            KeyValuePair<string, ScoreData> sent;
            if (establishedConnection)
            {
                // The head is the score just sent, since only Update starts a request.
                _UploadQueue.TryDequeue(out sent);
            }
            else
            {
                LastError = "Failed to upload highscores. " + DBManager._LastMessageReceived;
                // One failed request drops every waiting score, not just the one sent.
                _UploadQueue.Clear();
            }

            // This is cleared only after the queue has changed, so the next Update sends the
            // following score rather than the same one again.
            _Uploading = false;

            if (_UploadQueue.IsEmpty)
            {
                // The callback fires only once nothing is left to send, with the result of the
                // last request, which is always false after a failure.
                _UploadDoneCallback(establishedConnection);
            }
        }

        #endregion
    }
}
