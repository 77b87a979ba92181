/*
 * Checks what SoundManager.PlaySound returns for each mute setting: false while muted, true for a
 * known sound when unmuted, and false for an unknown name even when unmuted. The old mute state is
 * restored afterwards.
 */
using Audio;
using Graphics.Settings;
using Xunit;

namespace DoodleDefense.Tests
{
    [Collection("Game")]
    public class SoundTests
    {
        readonly GameFixture game;

        public SoundTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void AMutedGamePlaysNothingAnUnmutedOneTheNamedSound()
        {
            game.Run(() =>
            {
                bool wasMuted = GameSettings.mute_Audio;
                try
                {
                    GameSettings.ChangeAudio(true, false);
                    Assert.False(SoundManager.PlaySound("Victory"));
                    GameSettings.ChangeAudio(false, false);
                    Assert.True(SoundManager.PlaySound("Victory"));
                    // An unknown name fails by returning false rather than by throwing.
                    Assert.False(SoundManager.PlaySound("NoSuchSound"));
                }
                finally
                {
                    GameSettings.ChangeAudio(wasMuted, false);
                }
            });
        }
    }
}
