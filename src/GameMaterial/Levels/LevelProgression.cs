/*
 * Persists per-level star records as an XML list in the application's isolated storage and reads
 * them back. Each LevelProgression pairs a level ID with the stars it requires and the stars
 * achieved. SaveLevelProgression writes a whole list, replacing any earlier file, and
 * LoadLevelProgression returns that list or an empty one. Exceptions in either direction are
 * caught, so the caller never sees an error.
 */
using System;
using System.Collections.Generic;


using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using System.IO;

namespace GameMaterial.Levels
{
    public class LevelProgression
    {
        //Elements to load in the player prfile
        [XmlElement("ID")]
        public string ID;

        [XmlElement("RS")]
        public int requiredStars;

        [XmlElement("AS")]
        public int achievedStars;

        /// <summary>
        /// XmlSerializer writes only public instance members, so this field and fileLocation are
        /// never stored in the file.
        /// </summary>
        [XmlIgnore]
        public static int totalStars;

        public static string fileLocation = "LevelProgression.xml";

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to rebuild each entry; values found
        /// in the XML then overwrite these defaults.
        /// </summary>
        public LevelProgression()
        {
            this.ID = "NONE";
            this.requiredStars = 0;
            this.achievedStars = 0;
        }

        public LevelProgression(string _ID, int _rStars, int _aStars)
        {
            this.ID = _ID;
            this.requiredStars = _rStars;
            this.achievedStars = _aStars;
        }

        //Save the level progression
        public static void SaveLevelProgression(List<LevelProgression> lp)
        {
            try
            {
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // FileMode.Create truncates an existing file, so each save replaces the whole
                    // list instead of appending to it.
                    using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(fileLocation, FileMode.Create, FileAccess.ReadWrite, isf))
                    {
                        XmlSerializer serializer = new XmlSerializer(lp.GetType());
                        serializer.Serialize(isfs, lp);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        //Load the level progression , if there is savegame
        public static List<LevelProgression> LoadLevelProgression()
        {
            // The list is returned empty when the file is absent or reading throws, because the
            // assignment below only happens after a successful deserialize.
            List<LevelProgression> lp = new List<LevelProgression>();

            try
            {
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (isf.FileExists(fileLocation))
                    {
                        using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(fileLocation, FileMode.Open,
                            isf))
                        {
                            XmlSerializer serializer = new XmlSerializer(lp.GetType());

                            lp = (List<LevelProgression>)serializer.Deserialize(isfs);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return lp;
        }

    }
}
