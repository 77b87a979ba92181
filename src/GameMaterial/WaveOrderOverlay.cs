/*
 * Shows up to five upcoming waves as enemy icons, sized for boss or normal and labelled with the
 * unit count. The constructor lays out six slots and puts the five icons in slots 1 to 5, and
 * SetUpWaveOrder gives them sprites from the wave list. When WaveManager starts a wave it calls
 * AdvanceWaveOrder. Update then slides each icon one slot toward slot 0, rebuilds all five from
 * the waves behind index 0, and goes idle. Icons are swapped through GameController's add and
 * remove queues, and UnloadWaveOverlay detaches everything from the screen lists.
 */
using GameMaterial.Entities.Enemies;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Graphics.Animation;
using Graphics.Display;

namespace GameMaterial
{
    public class WaveOrderOverlay : AnimatedEntity
    {
        /// <summary>
        /// A slot position and a 50 by 50 box centred on it.
        /// </summary>
        public struct Node
        {
            public Vector2 position;
            public Rectangle bound;
        }
        /// <summary>
        /// WAITING and the value reached after RESETTING match no case in Update, so both leave the
        /// icons still.
        /// </summary>
        private enum Stages { WAITING, ADVANCING, RESETTING}
        /// <summary>
        /// Six slots for five icons: slot 0 is only a target, where the front icon goes when a wave
        /// begins.
        /// </summary>
        public Node[] upcoming = new Node[6];
        public AnimatedEntity[] upcomingA = new AnimatedEntity[5];
        public FloatingText[] upComingAmount = new FloatingText[5];

        public AnimatedEntity WaveBackground;

        private Stages stages;
        /// <summary>
        /// Pixels moved per tick on each axis while advancing; it is also the distance at which an
        /// icon snaps onto its slot.
        /// </summary>
        private int cycleSpeed = 2;
        private bool canAdvance;

        public WaveOrderOverlay(List<Wave> waves)
            : base("Artwork\\Screens\\Miscellaneous\\WaveOrderCounter", 0.2f, false)
        {
            this.Visible = true; this.Enabled = true;

            #region spacing set up
            // Slot 0 sits at (-20, 287) and slot 1 is 47 pixels to its right at the same height.
            // Each later slot is 55 pixels higher, with 24 more above slot 1, giving Y values 287,
            // 287, 208, 153, 98 and 43.
            Point spacing = new Point(-20, 287);
            for (int i = 0; i < 6; i++)
            {
                upcoming[i].position = new Vector2(spacing.X, spacing.Y);
                upcoming[i].bound = new Rectangle(spacing.X - 25, spacing.Y - 25, 50, 50);
                if (i == 0)
                    spacing.X += 47;
                else
                    spacing.Y -= 55;
                if (i == 1)
                    spacing.Y -= 24;
            }
            #endregion

            Rectangle rect = new Rectangle();
            for (int i = 0; i < 5; i++)
            {
                // Placeholder sprite; SetUpWaveOrder or a reset swaps in the wave's type.
                this.upcomingA[i] = new AnimatedEntity("Artwork\\Enemies\\NORMAL", 0.205f, true);
                upcomingA[i].position = upcoming[i + 1].position;
                upcomingA[i].Visible = true;
                upcomingA[i].rotation = 1.57f;

                // Count labels sit 24 right and 9 down from their icon; MoveSpriteTowards and the
                // reset keep that offset.
                rect.X = (int)upcomingA[i].position.X + 24;
                rect.Y = (int)upcomingA[i].position.Y + 9;
                rect.Width = 20;
                rect.Height = 20;
                upComingAmount[i] = new FloatingText(FloatingText.Alignment.RIGHT, rect, Doodle_Defense.Game1.font_Sketch, Color.Black, 0.2055f, 0.75f);
            }

            this.WaveBackground = new AnimatedEntity("Artwork\\Screens\\Miscellaneous\\WaveBackground", 0.21f, false);
            WaveBackground.position = this.position;
            WaveBackground.Visible = true;
        }
        /// <summary>
        /// Reads waves from index 0, unlike the reset, which starts at index 1; the count text is
        /// read from GameController.waveManager rather than the argument. DIVIDING loads with its
        /// own frame arguments (1, 3, 1), and bosses are drawn at 1.25 scale against 0.75.
        /// </summary>
        public void SetUpWaveOrder(List<Wave> waves)
        {
            for (int c = 0; c < 5 && c < waves.Count; c++)
            {
                if (waves[c].type == WaveManager.Enemies.DIVIDING)
                    upcomingA[c].ChangeSprite("Artwork\\Enemies\\" + WaveManager.Enemies.DIVIDING, 1, 3, 1, 0.205f, true);
                else
                    upcomingA[c].ChangeSprite("Artwork\\Enemies\\" + waves[c].type, 1, 1, 1, 0.205f, true);
                if (waves[c].boss == true)
                    this.upcomingA[c].scale = 1.25f;
                else
                    this.upcomingA[c].scale = 0.75f;

                if (GameController.waveManager.waves[c] != null)
                {
                    if (GameController.waveManager.waves.Count > c)
                    {
                        upComingAmount[c].Text = GameController.waveManager.waves[c].count.ToString();
                    }

                }
            }
        }
        /// <summary>
        /// Starts the slide; Update does the movement.
        /// </summary>
        public void AdvanceWaveOrder()
        {
            stages = Stages.ADVANCING;
        }
        public override void Update()
        {
            switch (stages)
            {
                // The front icon is turned to 3.14 and all five icons move every tick; the stage
                // advances only on a tick where every MoveSpriteTowards call reports arrival.
                case Stages.ADVANCING:
                    {
                        upcomingA[0].rotation = 3.14f;
                        canAdvance = true;
                        for (int i = 0; i < 5; i++)
                        {
                            if (MoveSpriteTowards(upcomingA[i], upComingAmount[i], upcoming[i].position) != true)
                                canAdvance = false;
                        }
                        if (canAdvance == true)
                        {
                            stages++;
                        }
                        break;
                    }
                // Runs for one tick: old icons are queued for removal and new ones built from
                // waves[i + 1] at slot i + 1, so waves[0] is left off the display. Slots without a
                // wave have their label blanked, then the icon and label are set to null.
                case Stages.RESETTING:
                    {
                        for (int i = 0; i < 5; i++)
                        {
                            if (upcomingA[i] != null)
                            {
                                GameController.QueueRemoveContent.Add(upcomingA[i]);
                            }
                            if (GameController.waveManager.waves.Count > i + 1)
                            {
                                if (GameController.waveManager.waves[i + 1].type == WaveManager.Enemies.DIVIDING)
                                    upcomingA[i] = new AnimatedEntity("Artwork\\Enemies\\" + WaveManager.Enemies.DIVIDING, 1, 3, 1, 0.205f, true);
                                else
                                    upcomingA[i] = new AnimatedEntity("Artwork\\Enemies\\" + GameController.waveManager.waves[i + 1].type, 0.205f, true);
                                if (GameController.waveManager.waves[i + 1].boss == true)
                                    this.upcomingA[i].scale = 1.25f;
                                else
                                    this.upcomingA[i].scale = 0.75f;
                                this.upcomingA[i].rotation = 1.57f;
                                this.upcomingA[i].position = upcoming[i + 1].position;
                                this.upcomingA[i].Visible = true;
                                this.upcomingA[i].curColor = this.upcomingA[i].fullColor;
                                this.upComingAmount[i].position.X = (int)this.upcomingA[i].position.X + 24;
                                this.upComingAmount[i].position.Y = (int)this.upcomingA[i].position.Y + 9;
                                this.upComingAmount[i].boundingBox.X = (int)this.upComingAmount[i].position.X;
                                this.upComingAmount[i].boundingBox.Y = (int)this.upComingAmount[i].position.Y;
                                this.upComingAmount[i].Text = GameController.waveManager.waves[i + 1].count.ToString();
                                GameController.QueueAdditionalContent.Add(upcomingA[i]);
                            }
                            else
                            {
                                upcomingA[i] = null;
                                if (upComingAmount[i] != null)
                                    upComingAmount[i].Text = " ";
                                upComingAmount[i] = null;
                            }

                        }
                        stages++;
                        break;
                    }
            }
        }
        /// <summary>
        /// Moves only left and down: X shrinks while above the target, Y grows by cycleSpeed
        /// whenever it differs, and both snap once within cycleSpeed. An icon going from Y 208 to
        /// 287 reaches 286 after 39 ticks and snaps. A null sprite counts as arrived, so empty
        /// slots don't hold up the advance.
        /// </summary>
        public bool MoveSpriteTowards(AnimatedEntity spr, FloatingText txt, Vector2 pos)
        {
            if (spr != null)
            {
                if (spr.position.X > pos.X)
                    spr.position.X -= cycleSpeed;
                if (spr.position.Y != pos.Y)
                    spr.position.Y += cycleSpeed;
                if (spr.position.X - pos.X <= cycleSpeed && pos.Y - spr.position.Y <= cycleSpeed)
                {
                    spr.position.X = pos.X;
                    spr.position.Y = pos.Y;
                    txt.position.X = pos.X + 24;
                    txt.position.Y = pos.Y + 9;
                    txt.boundingBox.X = (int)txt.position.X;
                    txt.boundingBox.Y = (int)txt.position.Y;
                    return true;
                }
                else
                {
                    txt.position.X = spr.position.X + 24;
                    txt.position.Y = spr.position.Y + 9;
                    txt.boundingBox.X = (int)txt.position.X;
                    txt.boundingBox.Y = (int)txt.position.Y;
                    return false;
                }
            }
            else
                return true;
        }
        /// <summary>
        /// Detaches the five icons and labels from the screen lists and nulls the arrays, so Update
        /// and MoveSpriteTowards must not run afterwards; WaveManager.UnloadWaveManager then
        /// removes the overlay and its background.
        /// </summary>
        public void UnloadWaveOverlay(List<AnimatedEntity> _screenComponents, List<FloatingText> _screenStrings)
        {
            upcoming = null;
            for (int i = 0; i < 5; i++)
            {
                _screenComponents.Remove(upcomingA[i]);
                _screenStrings.Remove(upComingAmount[i]);
                upcomingA[i] = null;
                upComingAmount[i] = null;

            }
            upcomingA = null;
            upComingAmount = null;
        }
    }
}
