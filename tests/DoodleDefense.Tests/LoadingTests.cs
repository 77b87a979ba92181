/*
 * Checks the trip from the title into level 1 through its loading screen and the interstitial ad,
 * whose outcome is read from the ad manager's private listener, and checks that loading a texture
 * leaves only one new live graphics resource on the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Doodle_Defense;
using DoodleDefenseAndroid.Ads;
using Graphics;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace DoodleDefense.Tests
{
    [Collection("Game")]
    public class LoadingTests
    {
        readonly GameFixture game;

        public LoadingTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void TheLoadingScreenShowsATipLoadsTheLevelShowsTheAdAndTheLevelBegins()
        {
            game.Run(() =>
            {
                AdManager ads = Game1._instance.adManager;
                DDAdListener ad = (DDAdListener)typeof(AdManager).GetField("_Listener", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ads);
                // Clearing the listener's flags first makes the asserts below see only this trip's
                // ad.
                ad.ResetStatus();
                Play.Tap("INGAME");
                Play.Until("SELECTION");
                Play.Frames(60);
                Play.Tap("1");
                Play.Until("LEVELCONFIRMATION");
                Play.Frames(60);
                Play.Tap("Accept");
                Assert.True(Play.Until("LOADING"));
                Play.Frames(10);
                // The loading screen's one text is the tip.
                Assert.NotEmpty(Shown.Texts().Single().Text);
                Assert.True(Play.Until("INGAME"));
                try
                {
                    Assert.All(new[] { "INGAME", "PAUSE", "WINLOSS" }, name => Assert.True(Shown.Screen(name).IsLoaded, name));
                    Assert.True(ad.AdClosed, "the interstitial was shown and closed");
                    Assert.False(ads.IsAdOpen);
                    Assert.True(ad.AdLoaded, "the next ad is loaded");
                }
                finally
                {
                    Play.Frames(60);
                    // Leaving the level even on failure returns the game to the title for the next
                    // test.
                    Play.LeaveLevel();
                }
            });
        }

        // the graphics resources that the device holds and that are not disposed
        static List<GraphicsResource> Held()
        {
            GraphicsDevice device = Game1._instance.GraphicsDevice;
            FieldInfo field = typeof(GraphicsDevice).GetField("_resources", BindingFlags.NonPublic | BindingFlags.Instance);
            // The device's resource list holds weak references; gone targets and disposed
            // resources are dropped, and the list is locked while it is read.
            lock (field.GetValue(device))
            {
                return ((List<WeakReference>)field.GetValue(device)).Select(r => r.Target as GraphicsResource).Where(r => r != null && !r.IsDisposed).ToList();
            }
        }

        [Fact]
        public void ALoadedTextureKeepsOnlyItsDrawnCopy()
        {
            game.Run(() =>
            {
                List<GraphicsResource> before = Held();
                Texture2D texture = AssetLoader.LoadTextureStream(@"Artwork\Enemies\NORMAL");
                // Except removes what was held before, so anything else created while loading must
                // already be disposed.
                Assert.Equal(new GraphicsResource[] { texture }, Held().Except(before));
                texture.Dispose();
            });
        }
    }
}
