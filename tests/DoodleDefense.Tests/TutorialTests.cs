/*
 * Plays the level 1 tutorial by tapping grid nodes and menu buttons and by reading its dialogue
 * box page by page. Read turns pages until the box hides, PlayAndRead runs frames until it shows
 * again, and Build turns grid and menu positions into screen taps, so a test alternates building
 * and reading. The last two tests check the NEWBOX page split directly and that a tower away from
 * the shown spot restarts the level.
 */
using System.Linq;
using Doodle_Defense;
using GameMaterial;
using GameMaterial.Training;
using Microsoft.Xna.Framework;
using Xunit;

namespace DoodleDefense.Tests
{
    [Collection("Game")]
    public class TutorialTests
    {
        readonly GameFixture game;

        public TutorialTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Assumes exactly one dialogue box among the shown sprites; Single throws otherwise.
        /// </summary>
        static DialogueBox Box => Shown.Sprites().OfType<DialogueBox>().Single();

        // what the tutorial says, page after page (a tap in the lower half of its box turns it), until it waits for the player
        static string Read()
        {
            string said = "";
            // Reads at most 100 pages of 20 frames each, so a box that never hides cannot hold the
            // test forever.
            for (int i = 0; i < 100; i++)
            {
                Play.Frames(20);
                if (!Box.Visible)
                {
                    break;
                }
                said += Box.TextDisplay.Text.Replace('\n', ' ') + " ";
                Play.Tap(Box.boundingBox.Center.X, Box.boundingBox.Center.Y + 10);
            }
            return said;
        }

        // plays on until the tutorial speaks again, then reads it
        static string PlayAndRead()
        {
            // Runs up to 9000 single frames. If the box never shows, Read finds it hidden and
            // returns an empty string.
            for (int i = 0; i < 9000 && !Box.Visible; i++)
            {
                Play.Frames(1);
            }
            return Read();
        }

        // a grid node, then a button of the menu along the bottom (5 build buttons, or 3 upgrade ones)
        static void Build(int x, int y, int button, int buttons = 5)
        {
            // Nodes are 50 pixels apart from an origin at 76, 26, and each is tapped at its
            // centre: node (1, 3) is at 151, 176.
            Play.Tap(76 + 50 * x + 25, 26 + 50 * y + 25);
            // Five build buttons sit 149 pixels apart from 78, and three upgrade buttons sit 243
            // apart from 123. Build button 4 is at 674 and upgrade button 0 is at 123.
            Play.Tap(buttons == 5 ? 78 + 149 * button : 123 + 243 * button, 442);
        }

        [Fact]
        public void TheTutorialAdvancesAsTheFirstTowerTheWallAndTheUpgradesAreBuilt()
        {
            game.Run(() =>
            {
                Play.StartLevel("1");
                Assert.Contains("Create a tower either in this spot", Read());
                Build(1, 3, 0);
                Assert.Contains("Alright, great!", Read());
                // the waves come; after three kills it asks for a wall in the other gap
                Assert.Contains("Place a wall tower in the other gap", PlayAndRead());
                Build(1, 4, 4);
                Assert.Contains("upgrade it to an 'Arrow Tower'", PlayAndRead());
                Build(1, 4, 0);
                Assert.Contains("make it a level 1 Normal Tower", PlayAndRead());
                Build(1, 3, 0, 3);
                Assert.Contains("Smashing!", PlayAndRead());
                Assert.True(Play.LeaveLevel());
            });
        }

        [Fact]
        public void TheTextAfterANewBoxMarkerStartsTheNextPage()
        {
            game.Run(() =>
            {
                DialogueBox box = new DialogueBox(Game1.font_Sketch);
                box.CreateNewDialogueBox(Vector2.Zero, "Let's start by creating a tower. NEWBOX To create a tower.");
                Assert.Equal("Let's start by creating a tower.", box.TextDisplay.Text.Replace('\n', ' ').Trim());
                // ShowNextText returns true when there is a page after the marker.
                Assert.True(box.ShowNextText());
                Assert.Equal("To create a tower.", box.TextDisplay.Text.Replace('\n', ' ').Trim());
            });
        }

        [Fact]
        public void ATowerOutOfTheShownSpotFailsTheTutorialAndTheLevelStartsAgain()
        {
            game.Run(() =>
            {
                Play.StartLevel("1");
                Read();
                // Node (0, 0), tapped at 101, 51, is away from the spot the tutorial points to.
                Build(0, 0, 0);
                Assert.Contains("That's not quite right.", Read());
                Assert.True(Play.Until("LOADING"));
                Assert.True(Play.Until("INGAME", 3000));
                Play.Frames(60);
                // After the restart, no tower from the failed attempt remains.
                Assert.Empty(GameController.towerManager.activeTowers);
                Assert.Contains("Welcome to the Doodle Defense tutorial!", Read());
                Assert.True(Play.LeaveLevel());
            });
        }
    }
}
