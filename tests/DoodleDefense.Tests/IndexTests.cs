using System.Collections.Generic;
using System.Linq;
using Doodle_Defense.GameMaterial.Index;
using Graphics.Animation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace DoodleDefense.Tests
{
    [Collection("Game")]
    public class IndexTests
    {
        readonly GameFixture game;

        public IndexTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Assert.Same below passes only if loading the path again returns the very texture object
        /// the page holds.
        /// </summary>
        static Texture2D Art(string path) => new AnimatedEntity(path, 0f).texture;

        // the pages of the open spread, by what is drawn on them: each page's image at full size, and its stat bars filled and labelled
        static string Spread(IEnumerable<Page> pages, System.Func<Page, string> art)
        {
            // The fade between spreads takes frames. Only pages whose title is fully opaque (alpha
            // 255) count as shown.
            Play.Frames(30);
            pages = pages.Where(page => page.Texts[0].curColor.A == 255).ToList();
            foreach (Page page in pages)
            {
                Assert.Same(Art(art(page)), page.Images[0].texture);
                Assert.True(page.Images[0].scale2D.X >= 1 && page.Images[0].scale2D.Y >= 1, art(page) + " is drawn too small");
                // the image fills its 70 pixel square, and the name stands 10 pixels to its right
                Assert.Equal(new Vector2(70, 70), new Vector2(page.Images[0].boundingBox.Width, page.Images[0].boundingBox.Height) * page.Images[0].scale2D);
                // 80 = the 70-pixel image plus the 10-pixel gap.
                Assert.Equal(page.Images[0].position.X + 80, page.Texts[0].boundingBox.X);
                Assert.All(page.Images.OfType<Page_Bar>().Where(bar => bar.Visible), bar => Assert.NotEmpty(bar.Text.Text));
            }
            return string.Join(" | ", pages.Select(page => page.Texts[0].Text));
        }

        // pages one way until the spread stays the same; the spreads seen
        static List<string> PageThrough(string arrow, IEnumerable<Page> pages, System.Func<Page, string> art)
        {
            List<string> spreads = new List<string> { Spread(pages, art) };
            // The spread is read again after each tap until a tap changes nothing, meaning the end
            // was reached; at most 40 taps. Count == 1 forces at least one tap.
            for (int i = 0; i < 40 && (spreads.Count == 1 || spreads[^1] != spreads[^2]); i++)
            {
                Play.Tap(arrow);
                spreads.Add(Spread(pages, art));
            }
            // The last spread is the unchanged repeat of the end, so it is dropped.
            spreads.RemoveAt(spreads.Count - 1);
            return spreads;
        }

        [Fact]
        public void TheBookShowsEveryEnemyAndTowerWithItsImageAndStatsPagingToTheEndAndBack()
        {
            game.Run(() =>
            {
                Play.Tap("INDEX");
                Assert.True(Play.Until("INDEX"));
                Book book = Shown.Private<Book>("book");
                // Waits up to 600 frames for the book to finish opening.
                for (int i = 0; i < 600 && !book.IsShown; i++)
                {
                    Play.Frames(1);
                }

                // the enemies' tab is open first, two kinds to a spread
                System.Func<Page, string> enemy = page => @"Artwork\Enemies\" + ((Page_Enemy)page).EnemyType;
                Assert.Equal(new[] { "NORMAL | ARMORED", "SPEED | FLYING", "DIVIDING | PARACHUTE" }, PageThrough("CYCLE_RIGHT", book.Pages_Enemy, enemy));
                Assert.Equal(new[] { "DIVIDING | PARACHUTE", "SPEED | FLYING", "NORMAL | ARMORED" }, PageThrough("CYCLE_LEFT", book.Pages_Enemy, enemy));

                // the towers' tab: every tower of the dictionary once, to the wall alone on the last spread, and back
                Play.Tap("TOWERS");
                System.Func<Page, string> tower = page => @"Artwork\Towers\" + ((Page_Tower)page).TowerType + " " + ((Page_Tower)page).TowerElement;
                List<string> spreads = PageThrough("CYCLE_RIGHT", book.Pages_Tower, tower);
                Assert.Equal(21, spreads.Count);
                Assert.Equal("ARROW L:0 | ARROW L:1", spreads[0]);
                Assert.Equal("WALL L:0", spreads[^1]);
                // Paging back passes the same 21 spreads and ends on the first one again.
                Assert.Equal(21, PageThrough("CYCLE_LEFT", book.Pages_Tower, tower).Count);
                Assert.Equal("ARROW L:0 | ARROW L:1", Spread(book.Pages_Tower, tower));

                Play.Back();
                Assert.True(Play.Until("TITLE"));
                Play.Frames(60);
            });
        }

        [Fact]
        public void AChangedSpriteIsDrawnAtItsNewDepth()
        {
            game.Run(() =>
            {
                AnimatedEntity logo = new AnimatedEntity(@"Artwork\Enemies\NORMAL", 0.4f);
                // The depth given to ChangeSprite must replace the 0.4 set when the sprite was
                // created.
                logo.ChangeSprite(@"Artwork\Enemies\SPEED", 1, 1, 0, 0.3f);
                Assert.Equal(0.3f, logo.depth);
            });
        }
    }
}
