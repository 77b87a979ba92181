/*
 * Reads level definitions from XML content files named LevelDictionary plus an optional suffix and
 * builds Level objects from them. LoadLevel and GetLevelsRequiredStars pick the file from the ID:
 * IDs shorter than four characters are numbered levels grouped ten per numbered file, and longer
 * IDs use the unsuffixed file. A successful LoadLevel publishes its result through the static
 * LoadedLevel field, and a miss sets that field to null. GetLevelExpansions counts numbered files
 * by opening them in sequence until one fails. GetExtraModes lists every level ID in the
 * unsuffixed file.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Xml.Linq;
using System.Xml.Schema;

using Microsoft.Xna.Framework;

namespace GameMaterial.LevelLoader
{
    public class LevelLoader
    {
        public LevelLoader()
        {
        }

        /// <summary>
        /// Counts consecutive files starting from LevelDictionary0.xml. Any exception ends the
        /// count, whether the file is missing or its XML is malformed. With files 0, 1 and 2
        /// present, the attempt on file 3 fails and the method returns 3.
        /// </summary>
        public int GetLevelExpansions()
        {
            int counter = 0;
            bool stop = false;
            do
            {
                try
                {
                    using Stream levelStream = TitleContainer.OpenStream("Content\\Resources\\LevelDictionary" + counter.ToString() + ".xml");
                    // The document is loaded only to confirm that the file opens and parses; its
                    // contents are discarded.
                    XDocument.Load(levelStream);
                    counter++;
                    stop = false;
                }
                catch (Exception missingFile)
                {
                    Console.WriteLine("Found necessary end of file existance.  " + counter + " level dictionaries were found and loaded.");
                    Console.WriteLine("Except for file existance: " + missingFile);
                    stop = true;
                }
            } while (!stop);

            return counter;
        }

        /// <summary>
        /// Returns the ID attribute of every Level element in LevelDictionary.xml, in document
        /// order; a Level element without an ID attribute throws.
        /// </summary>
        public List<string> GetExtraModes()
        {
            using Stream levelStream = TitleContainer.OpenStream("Content\\Resources\\LevelDictionary.xml");
            var XMLLevels = XDocument.Load(levelStream).Document.Descendants(XName.Get("Level"));

            List<string> extraModes = new List<string>();

            XElement ele = null;
            foreach (XElement eleOuter in XMLLevels)
            {
                ele = eleOuter;
                extraModes.Add(ele.Attribute(XName.Get("ID")).Value);
            }

            return extraModes;
        }

        public bool LoadLevel(string ID)
        {
            string fileID;
            // Example: ID "25" gives 25 - 1 = 24, then 24 / 10 = 2, so LevelDictionary2.xml is
            // used; IDs 1 to 10 map to file 0. A short ID that isn't numeric leaves numerical at
            // 0, and -1 / 10 truncates to 0, so it also maps to file 0.
            if (ID.Length < 4)
            {
                int numerical;
                int.TryParse(ID, out numerical);
                fileID = ((--numerical) / 10).ToString();
            }
            else
            {
                fileID = "";
            }
            using Stream levelStream = TitleContainer.OpenStream("Content\\Resources\\LevelDictionary" + fileID + ".xml");
            var XMLLevels = XDocument.Load(levelStream).Document.Descendants(XName.Get("Level"));

            XElement ele = null;
            XElement waveEle = null;

            // Only the first Level with a matching ID is used, because the method returns from
            // inside the loop.
            foreach (XElement eleOuter in XMLLevels)
            {
                if (eleOuter.Attribute(XName.Get("ID")).Value == ID)
                {
                    ele = eleOuter;

                    Level load = new Level();

                    load.ID_NAME = ele.Attribute(XName.Get("ID")).Value;
                    load.Name = ele.Attribute(XName.Get("Name")).Value;
                    // Each Parse throws if its element or attribute is missing (its .Value is read
                    // on null) or if its text doesn't parse; no field has a fallback value.
                    load.numOfWaves = Int32.Parse(ele.Attribute(XName.Get("Count")).Value);
                    load.gold = Int32.Parse(ele.Element(XName.Get("Gold")).Value);
                    load.lives = Int32.Parse(ele.Element(XName.Get("Lives")).Value);
                    load.infinite = System.Boolean.Parse(ele.Element(XName.Get("Infinite")).Value);
                    load.timeBeforeFirstWave = Int32.Parse(ele.Element(XName.Get("TimeBeforeFirstWave")).Value);
                    load.timeBetweenWaves = Int32.Parse(ele.Element(XName.Get("TimeBetweenWaves")).Value);

                    load.CanInitialUpgrade = Boolean.Parse(ele.Element(XName.Get("CanInitialUpgrade")).Value);
                    load.CanFinalUpgrade = Boolean.Parse(ele.Element(XName.Get("CanFinalUpgrade")).Value);
                    load.Sell = Boolean.Parse(ele.Element(XName.Get("Sell")).Value);
                    load.Arrow = Boolean.Parse(ele.Element(XName.Get("Arrow")).Value);
                    load.Cannon = Boolean.Parse(ele.Element(XName.Get("Cannon")).Value);
                    load.Sonic = Boolean.Parse(ele.Element(XName.Get("Sonic")).Value);
                    load.AntiAir = Boolean.Parse(ele.Element(XName.Get("AntiAir")).Value);
                    load.Ice = Boolean.Parse(ele.Element(XName.Get("Ice")).Value);
                    load.Fire = Boolean.Parse(ele.Element(XName.Get("Fire")).Value);
                    load.Wall = Boolean.Parse(ele.Element(XName.Get("Wall")).Value);

                    string starScores = ele.Element(XName.Get("StarScores")).Value;
                    // The trailing space gives the last number a delimiter for IndexOf. Example:
                    // "10 20 30 40 50" yields 10, 20, 30, 40 and 50, and TrimStart drops any extra
                    // spaces between numbers. With fewer than five numbers, IndexOf returns -1 and
                    // Substring throws.
                    starScores += " ";
                    for (int starScoreArgs = 0; starScoreArgs < 5; starScoreArgs++)
                    {
                        load.StarScores[starScoreArgs] = Int32.Parse(starScores.Substring(0, starScores.IndexOf(' ')));
                        starScores = starScores.Remove(0, starScores.IndexOf(' '));
                        starScores = starScores.TrimStart(new char[] { ' ' });
                    }

                    load.listOfWaves = new List<Wave>();
                    // Each Line element is one grid row: its position becomes y and each character
                    // index becomes x, and every character other than '-' places a tower of that
                    // character type. Example: a second Line "-A--C" adds tower A at (1, 1) and
                    // tower C at (4, 1).
                    var lines = ele.Descendants(XName.Get("Line"));
                    string value;
                    int count = 0;
                    foreach (XElement fromLines in lines)
                    {
                        value = fromLines.Attribute(XName.Get("value")).Value;
                        for (int i = 0; i < value.Length; i++)
                        {
                            if (value[i] != '-')
                            {
                                load.listOfTowers.Add(new Twr(value[i], i, count));
                            }
                        }
                        count++;
                    }

                    // Starts and Ends are optional. When either element is absent, its list stays
                    // empty and VerifyStartAndEnds supplies the default point.
                    load.Starts = new List<Pt>();
                    var startsXML = ele.Element(XName.Get("Starts"));
                    if (startsXML != null)
                    {
                        var points = startsXML.Descendants(XName.Get("Pt"));
                        foreach (XElement element in points)
                        {
                            load.Starts.Add(
                                new Pt(
                                    Int32.Parse(element.Attribute(XName.Get("X")).Value),
                                    Int32.Parse(element.Attribute(XName.Get("Y")).Value)));
                        }
                    }

                    load.Ends = new List<Pt>();
                    var endsXML = ele.Element(XName.Get("Ends"));
                    if (endsXML != null)
                    {
                        var points = endsXML.Descendants(XName.Get("Pt"));
                        foreach (XElement element in points)
                        {
                            load.Ends.Add(
                                new Pt(
                                    Int32.Parse(element.Attribute(XName.Get("X")).Value),
                                    Int32.Parse(element.Attribute(XName.Get("Y")).Value)));
                        }
                    }
                    // Must run after both lists are filled, so that it can pair and trim them
                    // together.
                    load.VerifyStartAndEnds();

                    // The Enum.Parse call is case-sensitive, so the type attribute must match a
                    // WaveManager.Enemies name exactly. The number of Wave elements read is not
                    // compared with numOfWaves.
                    foreach (XElement eleInner in ele.Descendants(XName.Get("Wave")))
                    {
                        waveEle = eleInner;

                        load.listOfWaves.Add(new Wave(
                            (WaveManager.Enemies)Enum.Parse(typeof(WaveManager.Enemies), waveEle.Attribute(XName.Get("type")).Value, false),
                            Int32.Parse(waveEle.Attribute(XName.Get("count")).Value),
                            Int32.Parse(waveEle.Attribute(XName.Get("level")).Value),
                            Boolean.Parse(waveEle.Attribute(XName.Get("boss")).Value)));
                    }

                    // LoadedLevel is assigned only after the whole level has parsed, so an
                    // exception partway through leaves the previous level in place.
                    LoadedLevel = load;

                    return true; // Found, loaded level, return true.
                }
            }

            LoadedLevel = null;
            return false; // No loaded level.
        }

        /// <summary>
        /// Chooses the file the same way LoadLevel does and returns the RS attribute of the first
        /// matching Level, or -1 when no Level has that ID; a matching Level without RS throws.
        /// </summary>
        public int GetLevelsRequiredStars(string ID)
        {
            string fileID;
            if (ID.Length < 4)
            {
                int numerical;
                int.TryParse(ID, out numerical);
                numerical--;
                fileID = (numerical / 10).ToString();
            }
            else
            {
                fileID = "";
            }
            using Stream levelStream = TitleContainer.OpenStream("Content\\Resources\\LevelDictionary" + fileID + ".xml");
            var XMLLevels = XDocument.Load(levelStream).Document.Descendants(XName.Get("Level"));

            foreach (XElement e in XMLLevels)
                if (e.Attribute(XName.Get("ID")).Value == ID)
                {
                    // Found it, return it.
                    return Int32.Parse(e.Attribute(XName.Get("RS")).Value);
                }

            return -1; // Not found.
        }

        /// <summary>
        /// Shared by all loaders. It starts as an empty Level and holds the result of the latest
        /// LoadLevel call, which is null after a miss.
        /// </summary>
        public static Level LoadedLevel = new Level();
    }
}
