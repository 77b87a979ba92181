/*
 * Keeps the game settings in static fields, with setters that can persist them through
 * AssetLoader.SaveGamePreferences. GS is the serializable copy written to and read from the
 * preferences XML. GameDifficultyMultiplier is derived from the difficulty, and GameSpeed is not
 * stored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using Audio;

namespace Graphics.Settings
{
    public static class GameSettings
    {
        public static int GameDifficulty = 0;
        public static bool mute_Audio = false;
        public static bool wasRated = false;
        public static bool initialUploadDone = false;
        public static float GameDifficultyMultiplier = 1F;
        public static string lastKnown_username;
        public static string lastKnown_password;
        public static int GameSpeed = 1; 

        /// <summary>
        /// This saves only when the value changes, but it always recomputes the multiplier: 0 gives
        /// 0.4, 1 gives 0.65, and any other value, negative ones included, gives 1.0.
        /// </summary>
        public static void ChangeDifficulty(int setting, bool shouldSave = true)
        {
            if (GameDifficulty != setting)
            {
                GameDifficulty = setting;

                if (shouldSave)
                    AssetLoader.SaveGamePreferences();
            }

            
            if (setting == 0)
            {
                GameDifficultyMultiplier = 0.4F;
            }
            else if (setting == 1)
            {
                GameDifficultyMultiplier = 0.65F;
            }
            else
            {
                GameDifficultyMultiplier = 1.0F;
            }
        }
        /// <summary>
        /// The value passed becomes both mute_Audio and SoundManager.mute_SFX, so true means muted.
        /// Nothing happens, not even a save, when it already matches.
        /// </summary>
        public static void ChangeAudio(bool on, bool shouldSave = true)
        {
            if (mute_Audio != on)
            {
                mute_Audio = on;
                SoundManager.mute_SFX = mute_Audio;
                if (shouldSave)
                    AssetLoader.SaveGamePreferences();
            }
        }
        /// <summary>
        /// Unlike the difficulty and audio setters, this and SetInitialUploadDone save whenever
        /// shouldSave is true, even when the value is unchanged.
        /// </summary>
        public static void ChangeWasRated(bool val, bool shouldSave = true)
        {
            wasRated = val;
            if (shouldSave)
                AssetLoader.SaveGamePreferences();
        }
        public static void SetInitialUploadDone(bool val, bool shouldSave = true)
        {
            GameSettings.initialUploadDone = val;
            if (shouldSave)
                AssetLoader.SaveGamePreferences();
        }
        /// <summary>
        /// shouldSave defaults to false here, so callers must pass true for the username and
        /// password to reach the file.
        /// </summary>
        public static void SetLastKnownUser(string username, string password, bool shouldSave = false)
        {
            GameSettings.lastKnown_username = username;
            GameSettings.lastKnown_password = password;
            if (shouldSave)
                AssetLoader.SaveGamePreferences();
        }
       
    }

    public class GS
    {
        /// <summary>
        /// These names are the element names in the saved file; renaming one makes earlier files
        /// fall back to the constructor default for that field.
        /// </summary>
        [System.Xml.Serialization.XmlElement("Difficulty")]
        public int GameDifficulty;
        [System.Xml.Serialization.XmlElement("Mute_Audio")]
        public bool mute_Audio;
        [System.Xml.Serialization.XmlElement("WasRated")]
        public bool wasRated;
        [System.Xml.Serialization.XmlElement("WasInitialUploadDone")]
        public bool wasInitialUploadDone;
        public string lastKnown_username;
        public string lastKnown_password;

        public GS()
        {
            GameDifficulty = 0;
            mute_Audio = false;
            wasRated = false;
            wasInitialUploadDone = false;
            lastKnown_username = string.Empty;
            lastKnown_password = string.Empty;
        }
    }

}
