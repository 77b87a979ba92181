/*
 * A fixed obstacle built as a Wall with the block image and all-zero stats. It goes through the
 * Wall constructor that sets isWall to false and is flagged with isBlock instead. The second
 * constructor also sets its grid cell.
 */
using Microsoft.Xna.Framework;
using Graphics.Animation;
using Graphics.Settings;

namespace GameMaterial.Entities.Towers
{
    public class Block : Wall
    {
        #region CONSTRUCTOR
        public Block()
            : base("Artwork\\Towers\\BLOCK", new DTower(TowerType.WALL, TowerElement.NORMAL, 0, new Stats(0, 0, 0, 0, 0, 0)))
        {
            this.Visible = true;
            this.Enabled = true;
            this.isBlock = true;
        }
        public Block(int x, int y)
            : base("Artwork\\Towers\\BLOCK", new DTower(TowerType.WALL, TowerElement.NORMAL, 0, new Stats(0, 0, 0, 0, 0, 0)))
        {
            this.gridLocation.X = x;
            this.gridLocation.Y = y;
            this.Visible = this.Enabled = true;
            this.isBlock = true;
        }
        #endregion
    }
}
