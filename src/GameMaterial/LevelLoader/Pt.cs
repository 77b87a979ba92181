using System;

namespace GameMaterial.LevelLoader
{
    // A class, not a struct: Level.VerifyStartAndEnds clamps the points through a foreach
    public class Pt
    {
        public int X;
        public int Y;

        public Pt(int _x, int _y)
        {
            X = _x;
            Y = _y;
        }

        /// <summary>
        /// Clamps the point into the range (the grid)
        /// </summary>
        public void ValidateRange(int _minX, int _minY, int _maxX, int _maxY)
        {
            // Each axis is clamped on its own, e.g. X=-3 with range 0..19 becomes 0 while Y is
            // unchanged.
            X = Math.Max(_minX, Math.Min(X, _maxX));
            Y = Math.Max(_minY, Math.Min(Y, _maxY));
        }
    }
}
