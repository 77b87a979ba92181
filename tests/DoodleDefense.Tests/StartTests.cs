/*
 * Checks that the fixture recorded the developer splash and then the title as the first screens,
 * and that the title is still current a few frames later.
 */
using Xunit;

namespace DoodleDefense.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture game;

        public StartTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void TheStartShowsTheDeveloperSplashThenTheTitle()
        {
            Assert.Equal(new[] { "DEVELOPER", "TITLE" }, game.ScreensAtStart);
            game.Run(() =>
            {
                Play.Frames(5);
                Assert.Equal("TITLE", Play.Screen);
            });
        }
    }
}
