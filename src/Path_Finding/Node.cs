using Microsoft.Xna.Framework;

namespace Path_Finding
{
    public struct Node
    {
        /// <summary>
        /// F is stored, not computed; update it whenever G or H changes.
        /// </summary>
        public int F; //F = G + H
        public int G; //Distance from Start to Target
        public int H; //"Guessed" Distance
        public bool open; //Open or Closed
        public Point parent;
        public Point pos;
        public Point gridLoc;
    }//struct Node
}//namespace Path_Finding
