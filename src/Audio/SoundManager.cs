/*
 * Keeps a static registry of sound names and their WAV paths, loads them as SoundEffects and plays
 * them as separate instances. AddNewSound must run before LoadContent, which loads only the names
 * registered by then. PlaySound makes a new SoundEffectInstance on each call and holds it in
 * playingSounds until Update, called each frame, disposes the stopped ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Audio
{
    public static class SoundManager
    {
        public static bool mute_SFX = false;

        /// <summary>
        /// Maps each name to a path under Content with no .wav extension; adding a name again
        /// replaces its path.
        /// </summary>
        private static Dictionary<string, string> soundPaths = new Dictionary<string, string>();
        private static Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();
        private static List<SoundEffectInstance> playingSounds = new List<SoundEffectInstance>();

        public static void AddNewSound(string name, string path)
        {
            soundPaths[name] = path;
        }

        /// <summary>
        /// Loads every registered sound. A sound that fails to load (missing file, no audio device) stays silent.
        /// </summary>
        public static void LoadContent()
        {
            foreach (KeyValuePair<string, string> sound in soundPaths)
            {
                try
                {
                    // For example, the path "hit" opens Content\hit.wav from the title container.
                    using (Stream soundStream = TitleContainer.OpenStream("Content\\" + sound.Value + ".wav"))
                    {
                        // The indexer makes a second load of a name replace its entry instead of
                        // throwing on a duplicate key.
                        sounds[sound.Key] = SoundEffect.FromStream(soundStream);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Releases the sounds that have finished playing.
        /// </summary>
        public static void Update()
        {
            // Walks backward so that RemoveAt does not shift entries that are still to be visited.
            for (int i = playingSounds.Count - 1; i >= 0; i--)
            {
                if (playingSounds[i].State == SoundState.Stopped)
                {
                    playingSounds[i].Dispose();
                    playingSounds.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Plays the named sound unless muted. Returns whether the sound started.
        /// </summary>
        public static bool PlaySound(string name)
        {
            SoundEffect sound;
            if (mute_SFX || !sounds.TryGetValue(name, out sound))
                return false;

            try
            {
                SoundEffectInstance instance = sound.CreateInstance();
                // The list keeps the instance after this call returns, until Update disposes it
                // once it has stopped.
                playingSounds.Add(instance);
                instance.Play();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
