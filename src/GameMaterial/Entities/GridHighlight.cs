/*
 * Marks the grid cell under the cursor and records what it found there. Placement code moves it
 * with SetToPosition, colours it with SetValidTo and hides it with TurnOff. lastTower keeps the
 * description of the tower chosen last, for reuse.
 */
using GameMaterial.Entities.Towers;
using Microsoft.Xna.Framework;

using Graphics.Animation;

namespace GameMaterial.Entities
{
    class GridHighlight : AnimatedEntity
    {
        public Point gridLoc;
        public bool isValid;
        public DTower lastTower;
        public bool towerSelected;
        public Tower selectedTower;

        public GridHighlight()
            : base("Artwork\\Towers\\Highlighted Square", 0.15f, true)
        {
            this.lastTower = null;
            this.curColor = base.fullColor;
            this.isValid = false;
        }

        /// <summary>
        /// Reuses one DTower instance, creating it only on the first call. It overwrites the
        /// element, type and level, and leaves the stats as they were.
        /// </summary>
        public void SetLastTower(Tower.TowerElement _element, Tower.TowerType _type, int _level)
        {
            if (this.lastTower == null)
            {
                this.lastTower = new DTower();
            }
            this.lastTower.element = _element;
            this.lastTower.type = _type;
            this.lastTower.level = _level;
        }

        public void SetToPosition(Point _pos, Rectangle _box, Point _gridLoc)
        {
            this.Visible = true;
            // Drawn one pixel up and left of the given corner.
            base.position.X = _pos.X - 1;
            base.position.Y = _pos.Y - 1;
            base.boundingBox = _box;
            this.gridLoc = _gridLoc;
        }

        /// <summary>
        /// There are three outcomes. A valid cell that holds a tower turns transparent and counts
        /// as a tower selection, not a valid placement. A valid empty cell, or an invalid cell that
        /// holds a tower, gets the full colour. An invalid empty cell turns red.
        /// </summary>
        public void SetValidTo(bool valid, bool _containsTower)
        {
            if ((valid == true) && (_containsTower == true))
            {
                this.curColor = Color.Transparent;
                this.isValid = false;
                this.towerSelected = true;
            }
            else
            {
                this.isValid = valid;
                this.towerSelected = _containsTower;
                if ((valid == true) || (_containsTower == true))
                {
                    this.curColor = base.fullColor;
                }
                else
                {
                    this.curColor = Microsoft.Xna.Framework.Color.Red;
                }
            }
        }

        public void TurnOff()
        {
            this.Visible = false;
        }
    }
}
