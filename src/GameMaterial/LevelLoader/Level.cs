/*
 * Describes one playable level: its wave count, gold, lives, wave timing, the actions and tower
 * types allowed, five star-score thresholds, pre-placed towers, and the start and end points of
 * enemy paths. LevelLoader fills these fields from XML and then calls VerifyStartAndEnds. That
 * method repairs the path endpoints so both lists are non-empty and equal in length, then passes
 * every point to Pt.ValidateRange with the grid bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml;
using System.Xml.Serialization;

namespace GameMaterial.LevelLoader
{
    public class Level
    {
        /// <summary>
        /// Allocates the five star-score slots that LevelLoader.LoadLevel fills by index; every
        /// other field keeps its default.
        /// </summary>
        public Level()
        {
            StarScores = new int[5];
        }

        /// <summary>
        /// Copies the given waves into a new list, so later changes to the caller's list don't
        /// reach the level; numWaves is stored as given and not compared with waves.Count.
        /// </summary>
        public Level(string ID, int numWaves, List<Wave> waves)
        {
            ID_NAME = ID;
            numOfWaves = numWaves;               
            listOfWaves = new List<Wave>(waves);            
            StarScores = new int[5];
        }

        [XmlAttribute("ID")]
        public string ID_NAME;

        [XmlAttribute("Count")]
        public int numOfWaves;

        [XmlAttribute("Name")]
        public string Name;

        /// <summary>
        /// The XmlElement attribute applies to gold only; the unattributed public fields below are
        /// still serialized as elements by default.
        /// </summary>
        [XmlElement]
        public int gold;
        public int lives;
        public Boolean infinite;
        public int timeBeforeFirstWave;
        public int timeBetweenWaves;

        public Boolean CanInitialUpgrade;
        public Boolean CanFinalUpgrade;
        public Boolean Sell;
        public Boolean Arrow;
        public Boolean Cannon;
        public Boolean Sonic;
        public Boolean AntiAir;
        public Boolean Ice;
        public Boolean Fire;
        public Boolean Wall;

        /// <summary>
        /// Grid bounds used by VerifyStartAndEnds; the default end point is placed at x =
        /// MAX_WIDTH.
        /// </summary>
        public const int MAX_WIDTH = 13;
        public const int MAX_HEIGHT = 6;

        public int[] StarScores;

        public List<Pt> Starts = new List<Pt>();
        public List<Pt> Ends = new List<Pt>();
        public List<Twr> listOfTowers = new List<Twr>();
        public List<Wave> listOfWaves = new List<Wave>();

        public void VerifyStartAndEnds()
        {
            // An empty list gets a single default point: start (0, 6) or end (13, 0).
            if (Starts.Count == 0)
            {
                Starts.Clear();
                Starts.Add(new Pt(0, 6));
            }
            if (Ends.Count == 0)
            {
                Ends.Clear();
                Ends.Add(new Pt(MAX_WIDTH, 0));
            }
            // When the counts differ, the longer list is trimmed from its end; for example, 3
            // starts and 1 end leave only the first start.
            if (Starts.Count != Ends.Count)
            {
                if (Starts.Count > Ends.Count)
                {
                    while (Ends.Count != Starts.Count)
                    {
                        Starts.RemoveAt(Starts.Count - 1);
                    }
                }
                else if (Starts.Count < Ends.Count)
                {
                    while (Ends.Count != Starts.Count)
                    {
                        Ends.RemoveAt(Ends.Count - 1);
                    }
                }
            }
            // Range checks run after trimming, so only the points that are kept get checked.
            foreach (Pt p in Starts)
            {
                p.ValidateRange(0, 0, MAX_WIDTH, MAX_HEIGHT);
            }
            foreach (Pt p in Ends)
            {
                p.ValidateRange(0, 0, MAX_WIDTH, MAX_HEIGHT);
            }
        }
    }

    public struct Twr
    {
        public char type;
        public int x;
        public int y;

        public Twr(char _type, int _x, int _y)
        {
            type = _type;
            x = _x;
            y = _y;
        }
    }
}
