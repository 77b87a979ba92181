/*
 * Loads PNG content as textures with premultiplied alpha, and moves game preferences between
 * GameSettings and an XML file in isolated storage. LoadTextureStream draws each image twice into
 * a render target, first the colour scaled by its alpha and then the alpha alone, and returns that
 * target in place of the decoded texture. LoadGamePreferences reads DDPreferences.xml into a GS
 * object, falling back to defaults, and pushes the values into GameSettings without saving.
 * SaveGamePreferences copies GameSettings into a fresh GS and rewrites the same file.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Doodle_Defense;
using Audio;
using Graphics.Settings;
using System.Xml.Serialization;
using Graphics.Animation;

namespace Graphics
{
    public static class AssetLoader
    {
        /// <summary>
        /// Both states are built on the first LoadTextureStream call and reused after that;
        /// blendColor writes only RGB, blendAlpha only the alpha channel.
        /// </summary>
        private static BlendState blendColor;
        private static BlendState blendAlpha;

        /// <summary>
        /// loc is a path under Content without its extension, because ".png" is appended. This
        /// needs Game1._instance with a live GraphicsDevice, and it leaves the device drawing to
        /// the back buffer again when it returns.
        /// </summary>
        public static Texture2D LoadTextureStream(string loc)
        {
            Texture2D result = null;
            RenderTarget2D renderTarget = null;

            // Texture2d
            using (Stream textureStream = TitleContainer.OpenStream("Content\\" + loc + ".png"))
            {
                result = Texture2D.FromStream(Game1._instance.GraphicsDevice, textureStream);
            }

            // Render target created
            renderTarget = new RenderTarget2D(Game1._instance.GraphicsDevice, result.Width, result.Height);

            // Set the Graphics device to the rendertarget. All texture drawing should be here.
            Game1._instance.GraphicsDevice.SetRenderTarget(renderTarget);
            // The clear does not survive: both blend states use a Zero destination factor, so each
            // pass fully replaces the channels it writes.
            Game1._instance.GraphicsDevice.Clear(Color.Black);

            // Draw the body of the graphic without the alpha layer
            if (blendColor == null)
            {
                blendColor = new BlendState();
                blendColor.ColorWriteChannels = ColorWriteChannels.Red | ColorWriteChannels.Green | ColorWriteChannels.Blue;
                blendColor.AlphaDestinationBlend = Blend.Zero;
                blendColor.ColorDestinationBlend = Blend.Zero;
                blendColor.AlphaSourceBlend = Blend.SourceAlpha;
                // SourceAlpha as source factor with a Zero destination makes each pixel's RGB
                // equal colour times alpha; a pixel of (200,100,50) at alpha 128 is written as
                // about (100,50,25).
                blendColor.ColorSourceBlend = Blend.SourceAlpha;
            }

            SpriteBatch spritebatch = new SpriteBatch(Game1._instance.GraphicsDevice);
            spritebatch.Begin(SpriteSortMode.Immediate, blendColor);
            spritebatch.Draw(result, result.Bounds, Color.White);
            spritebatch.End();

            // Draw the body transparency layer
            if (blendAlpha == null)
            {
                blendAlpha = new BlendState();
                blendAlpha.ColorWriteChannels = ColorWriteChannels.Alpha;
                blendAlpha.AlphaDestinationBlend = Blend.Zero;
                blendAlpha.ColorDestinationBlend = Blend.Zero;
                blendAlpha.AlphaSourceBlend = Blend.One;
                // Source factor One copies the image's alpha unchanged, which completes the
                // premultiplied result.
                blendAlpha.ColorSourceBlend = Blend.One;
            }

            spritebatch.Begin(SpriteSortMode.Immediate, blendAlpha);
            spritebatch.Draw(result, result.Bounds, Color.White);
            spritebatch.End();

            // Graphics device back to target of the screen
            Game1._instance.GraphicsDevice.SetRenderTarget(null);

            // only the render target is kept
            result.Dispose();
            spritebatch.Dispose();

            // The caller receives the render target as a Texture2D and becomes responsible for
            // disposing it.
            return renderTarget;
        }
        /// <summary>
        /// A missing file, or any exception while opening or deserializing, leaves settings at
        /// difficulty 0, not muted, not rated, no initial upload, and empty username and password.
        /// </summary>
        public static void LoadGamePreferences()
        {
            string documentFileName = "DDPreferences.xml";
            GS settings = new GS();
            try
            {
                using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Document exists, load from there.
                    if (storage.FileExists(documentFileName))
                    {
                        using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(documentFileName, FileMode.OpenOrCreate, FileAccess.Read, storage))
                        {

                            XmlSerializer deserializer = new XmlSerializer(settings.GetType());
                            // XmlSerializer matches elements by the names declared on GS; fields
                            // whose elements are absent keep the GS constructor values.
                            settings = (GS)deserializer.Deserialize(fileStream);
                        }
                    }
                    else
                    {
                        // No document, so load default.
                        settings.mute_Audio = false;
                        settings.GameDifficulty = 0;
                        settings.wasRated = false;
                        settings.wasInitialUploadDone = false;
                        settings.lastKnown_username = string.Empty;
                        settings.lastKnown_password = string.Empty;
                    }
                }
            }
            catch (Exception e)
            {
                settings.mute_Audio = false;
                settings.GameDifficulty = 0;
                settings.wasRated = false;
                settings.wasInitialUploadDone = false;
                settings.lastKnown_username = string.Empty;
                settings.lastKnown_password = string.Empty;
            }

            // Every call passes shouldSave false, so loading does not immediately rewrite the
            // file. ChangeDifficulty recomputes the multiplier even when the difficulty is
            // unchanged, so a stored 0 still moves it from 1 to 0.4.
            GameSettings.ChangeAudio(settings.mute_Audio, false);
            GameSettings.wasRated = settings.wasRated;
            GameSettings.ChangeDifficulty(settings.GameDifficulty, false);
            GameSettings.SetInitialUploadDone(settings.wasInitialUploadDone, false);
            GameSettings.SetLastKnownUser(settings.lastKnown_username, settings.lastKnown_password, false);
        }
        /// <summary>
        /// FileMode.Create truncates any earlier file, and a full snapshot of the current
        /// GameSettings statics is serialized. Exceptions are caught and discarded, so callers get
        /// no signal when the write does not happen.
        /// </summary>
        public static void SaveGamePreferences()
        {
            string documentFileName = "DDPreferences.xml";
            try
            {
                using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(documentFileName, FileMode.Create, FileAccess.Write, storage))
                    {
                        GS new_settings = new GS();

                        new_settings.GameDifficulty = GameSettings.GameDifficulty;
                        new_settings.mute_Audio = GameSettings.mute_Audio;
                        new_settings.wasRated = GameSettings.wasRated;
                        new_settings.wasInitialUploadDone = GameSettings.initialUploadDone;
                        new_settings.lastKnown_username = GameSettings.lastKnown_username;
                        new_settings.lastKnown_password = GameSettings.lastKnown_password;

                        XmlSerializer serializer = new XmlSerializer(new_settings.GetType());
                        serializer.Serialize(fileStream, new_settings);
                    }
                }
            }
            catch (Exception e)
            {
            }
        }
    }
}
