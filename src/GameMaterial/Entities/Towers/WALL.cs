/*
 * Wall tiles that join visually with their orthogonal neighbours. Each wall keeps a flag for each
 * side and a count of connected neighbours. CreateAndUpdateTower and RemoveAndUpdateTower update
 * both ends of every link when a wall is placed or taken away. UpdateTowerOrientation then turns
 * the flags into one of six single-frame sequences plus a rotation. The count is kept apart from
 * the flags, so every creation must be paired with exactly one removal for the picture to stay
 * right.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Graphics.Animation;
using Graphics.Settings;
namespace GameMaterial.Entities.Towers
{
    #region WALL

    public class Wall : Tower
    {
        public enum WallOpenings
        {
            ZERO,
            ONE,
            TWO,
            THREE,
            FOUR
        }

        /// <summary>
        /// Each flag records a wall in the neighbouring grid cell on that side. connections counts
        /// those neighbours and stays between 0 and 4 when creation and removal calls are paired.
        /// </summary>
        public bool tower_left;
        public bool tower_right;
        public bool tower_up;
        public bool tower_down;
        public int connections = 0;

        /// <summary>
        /// A one-pixel nudge added to the position after the rotation is chosen. It is cleared and
        /// recomputed on every orientation update.
        /// </summary>
        private Point originAdjustment = new Point(0, 0);

        #region CONSTRUCTOR
        /// <summary>
        /// The standard wall: it always uses the normal wall image, whatever its element, and is
        /// marked isWall.
        /// </summary>
        public Wall(DTower _t)
            : base("Artwork\\Towers\\WALL NORMAL", 6, 1)
        {
            this.stats = _t.stats;
            this.element = _t.element;
            this.type = _t.type;
            this.level = _t.level;
            this.cooldown = 0;

            this.isWall = true;

            // Six single-frame sequences: no neighbours, one, two in a line (TWO1), two at a
            // corner (TWO2), three and four.
            AddSequence("ZERO", 0, 0);
            AddSequence("ONE", 1, 1);
            AddSequence("TWO1", 2, 2);
            AddSequence("TWO2", 3, 3);
            AddSequence("THREE", 4, 4);
            AddSequence("FOUR", 5, 5);

            GameController.QueueAdditionalContent.Add(this);
        }
        /// <summary>
        /// A variant with its own image that leaves isWall false; Block uses it.
        /// </summary>
        public Wall(string _img, DTower _t)
            : base(_img, 6, 1)
        {
            this.stats = _t.stats;
            this.element = _t.element;
            this.type = _t.type;
            this.level = _t.level;
            this.cooldown = 0;

            this.isWall = false;

            AddSequence("ZERO", 0, 0);
            AddSequence("ONE", 1, 1);
            AddSequence("TWO1", 2, 2);
            AddSequence("TWO2", 3, 3);
            AddSequence("THREE", 4, 4);
            AddSequence("FOUR", 5, 5);

            GameController.QueueAdditionalContent.Add(this);
        }
        #endregion

        #region UPDATE_TILE
        /// <summary>
        /// Called for a wall being taken away. Each orthogonal neighbour clears its link back,
        /// loses one connection and redraws. This wall's flags and count also drop, but this wall
        /// is not redrawn. The foreach casts every element to Wall, so the list must hold only Wall
        /// objects. An entry at this wall's own cell or at a diagonal matches no branch and is
        /// ignored.
        /// </summary>
        public void RemoveAndUpdateTower(List<Tower> _listOfTowers)
        {
            foreach (Wall w in _listOfTowers)
            {
                //Tower is on left ////////////////
                if (w.gridLocation.X == this.gridLocation.X - 1 && w.gridLocation.Y == this.gridLocation.Y)
                {
                    this.tower_left = false;
                    w.tower_right = false;
                    w.connections -= 1;
                    w.UpdateTowerOrientation();
                    this.connections -= 1;
                }
                //Tower on right //////////////////////
                else if (w.gridLocation.X == this.gridLocation.X + 1 && w.gridLocation.Y == this.gridLocation.Y)
                {
                    this.tower_right = false;
                    w.tower_left = false;

                    w.connections -= 1;
                    w.UpdateTowerOrientation();
                    this.connections -= 1;
                }
                //Tower on FLOOR ///////////////////////
                else if (w.gridLocation.X == this.gridLocation.X && w.gridLocation.Y == this.gridLocation.Y + 1)
                {
                    this.tower_down = false;
                    w.tower_up = false;

                    w.connections -= 1;
                    w.UpdateTowerOrientation();
                    this.connections -= 1;
                }
                //Tower on CEILING ///////////////////
                else if (w.gridLocation.X == this.gridLocation.X && w.gridLocation.Y == this.gridLocation.Y - 1)
                {
                    this.tower_up = false;
                    w.tower_down = false;

                    w.connections -= 1;
                    w.UpdateTowerOrientation();
                    this.connections -= 1;

                }
            }
        }
        /// <summary>
        /// Called for a newly placed wall, as the mirror of RemoveAndUpdateTower. Each orthogonal
        /// neighbour gains a link and a connection and is redrawn, and this wall is redrawn once at
        /// the end with its final count. Placing a wall between walls on its left and right gives
        /// each neighbour one more connection. It also gives this wall a count of 2 with both side
        /// flags set, so it shows TWO1 at rotation 0.
        /// </summary>
        public void CreateAndUpdateTower(List<Tower> _listOfTowers)
        {
            foreach (Wall w in _listOfTowers)
            {
                //Tower is on left ////////////////
                if (w.gridLocation.X == this.gridLocation.X - 1 && w.gridLocation.Y == this.gridLocation.Y)
                {
                    this.tower_left = true;
                    w.tower_right = true;
                    w.connections += 1;
                    w.UpdateTowerOrientation();
                    this.connections += 1;
                }
                //Tower on right //////////////////////
                else if (w.gridLocation.X == this.gridLocation.X + 1 && w.gridLocation.Y == this.gridLocation.Y)
                {
                    this.tower_right = true;
                    w.tower_left = true;

                    w.connections += 1;
                    w.UpdateTowerOrientation();
                    this.connections += 1;
                }
                //Tower on FLOOR ///////////////////////
                else if (w.gridLocation.X == this.gridLocation.X && w.gridLocation.Y == this.gridLocation.Y + 1)
                {
                    this.tower_down = true;
                    w.tower_up = true;

                    w.connections += 1;
                    w.UpdateTowerOrientation();
                    this.connections += 1;
                }
                //Tower on CEILING ///////////////////
                else if (w.gridLocation.X == this.gridLocation.X && w.gridLocation.Y == this.gridLocation.Y - 1)
                {
                    this.tower_up = true;
                    w.tower_down = true;

                    w.connections += 1;
                    w.UpdateTowerOrientation();
                    this.connections += 1;
                }
            }
            UpdateTowerOrientation();
        }
        public void UpdateTowerOrientation()
        {
            // Position is first reset to the bounding box corner, so the one-pixel nudge added at
            // the end never builds up across repeated calls.
            position.X = boundingBox.X;
            position.Y = boundingBox.Y;
            originAdjustment.X = 0;
            originAdjustment.Y = 0;

            // Rotations are in radians, in rough quarter turns: 1.57 is a quarter turn, 3.14 a
            // half and 4.71 three quarters. Rotation 0 is chosen for ONE when the link is on the
            // left, for TWO1 when the links are left and right, for TWO2 when they are up and
            // right, and for THREE when they are up, right and down.
            if (this.connections == 0)
            {
                SetCurrentSequence("ZERO");
                this.rotation = 0;
            }
            else if (this.connections == 1)
            {
                SetCurrentSequence("ONE");
                if (this.tower_left)
                    rotation = 0;
                else if (this.tower_right)
                {
                    rotation = 3.14f;
                    originAdjustment.Y = 1;
                    originAdjustment.X = 1;
                }
                else if (this.tower_up)
                {
                    rotation = 1.57f;
                    originAdjustment.X = 1;
                }
                else if (this.tower_down)
                {
                    rotation = 4.71f;
                    originAdjustment.Y = 1;
                }
            }
            else if (this.connections == 2)
            {
                //two towers one right other left = good
                if (this.tower_left && this.tower_right)
                {
                    SetCurrentSequence("TWO1");
                    rotation = 0;
                }
                //two towers, above and below = good
                else if (this.tower_up && this.tower_down)
                {
                    SetCurrentSequence("TWO1");
                    rotation = 1.57f;
                    originAdjustment.X = 1;
                }
                //two towers, one up one to either side
                else if (this.tower_up)
                {
                    // Corner with a link above: up and right needs no turn, up and left a
                    // three-quarter turn.
                    SetCurrentSequence("TWO2");
                    if (this.tower_right)
                    {
                        rotation = 0;
                    }
                    if (this.tower_left)
                    {
                        rotation = 4.71f;
                        this.originAdjustment.Y = 1;
                    }
                }
                else if (this.tower_down)
                {
                    // Corner with a link below: down and left is a half turn, down and right a
                    // quarter turn.
                    SetCurrentSequence("TWO2");
                    if (this.tower_left)
                    {
                        rotation = 3.14f;
                        this.originAdjustment.X = 1;
                        this.originAdjustment.Y = 1;
                    }
                    if (this.tower_right)
                    {
                        rotation = 1.57f;
                        this.originAdjustment.X = 1;
                    }
                }
            }
            else if (this.connections == 3)
            {
                SetCurrentSequence("THREE");
                // With three links, one side is missing and the turn follows from it. Missing left
                // gives 0, missing down -1.57, missing right 3.14 and missing up 1.57. When the
                // count and the flags agree, a wall with links up and right has exactly one of
                // down and left set.
                if (this.tower_up)
                {
                    if (this.tower_right)
                    {
                        if (this.tower_down)
                        {
                            rotation = 0;
                            originAdjustment.X = originAdjustment.Y = 0;
                        }
                        if (this.tower_left)
                        {
                            rotation = -1.57f;
                            originAdjustment.Y = 1;
                        }
                    }
                    else
                    {
                        rotation = 3.14f;
                        originAdjustment.X = originAdjustment.Y = 1;
                    }
                }
                else if (this.tower_down)
                {
                    rotation = 1.57f;
                    originAdjustment.X = 1;
                }
            }
            else
            {
                // Any count other than 0 to 3, including 4, lands here and shows the unrotated
                // four-way frame.
                rotation = 0;
                originAdjustment.X = originAdjustment.Y = 0;
                SetCurrentSequence("FOUR");
            }

            position.X += originAdjustment.X;
            position.Y += originAdjustment.Y;
        }
        #endregion

        /// <summary>
        /// Required by the abstract Tower; walls fire nothing.
        /// </summary>
        public override void Attack()
        {
            //Do nothing.
        }
    }
    #endregion
}
