/*
 * Holds one level's saved high scores in a form XmlSerializer can write and read back: a list of
 * score records plus the best time, total damage, average DPS and longest path. Each Set_ method
 * stores a new best and also raises the matching flag on the shared HighScores instance. Writing a
 * field directly changes the value without raising that flag.
 */
using System.Collections.Generic;

using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace GameMaterial.HighScores
{
    public struct LevelHSEntry
    {
        /// <summary>
        /// Serialized as an attribute named ModeID, not LevelID.
        /// </summary>
        [XmlAttribute("ModeID")]
        public string LevelID;

        [XmlElement]
        public List<ScoreData> scores;

        [XmlElement("Time")]
        public int top_time;

        [XmlElement("TotalDamage")]
        public int top_TotalDmg;

        [XmlElement("AverageDPS")]
        public int top_avgDPS;

        [XmlElement("Path")]
        public int top_longestPath;

        public void Set_TopTime(int _time)
        {
            top_time = _time;
            HighScores.GetInstance().top_timeAchieved = true;
        }

        public void Set_TopDmg(int _dmg)
        {
            top_TotalDmg = _dmg;
            HighScores.GetInstance().top_damageAchieved = true;
        }

        public void Set_TopDPS(int _dps)
        {
            top_avgDPS = _dps;
            HighScores.GetInstance().top_dpsAchieved = true;
        }

        public void Set_TopPath(int _path)
        {
            top_longestPath = _path;
            HighScores.GetInstance().top_pathAchieved = true;
        }
    }

    public struct ScoreData
    {
        [XmlAttribute("NAME")]
        public string name;
        [XmlAttribute("SCORE")]
        public int score;

        /// <summary>
        /// XmlIgnore keeps playerID and platformID out of the saved XML, so after deserialization
        /// they hold the struct default of zero.
        /// </summary>
        [XmlIgnore]
        public int playerID;
        [XmlIgnore]
        public int platformID;

        /// <summary>
        /// Public fields with no XML attribute are written by XmlSerializer as child elements named
        /// after the field.
        /// </summary>
        public int time;
        public int totalDmg;
        public int averageDPS;
        public int longestPath;

        /// <summary>
        /// When the optional arguments are omitted, playerID is -1 and platformID is 0.
        /// </summary>
        public ScoreData(string _name, int _score, int _time, int _totalDmg, int _avgDPS, int _longestPath, int _playerid = -1, int _platformID = 0)
        {
            name = _name;
            score = _score;
            time = _time;
            totalDmg = _totalDmg;
            averageDPS = _avgDPS;
            longestPath = _longestPath;
            playerID = _playerid;
            platformID = _platformID;
        }
    }
}
