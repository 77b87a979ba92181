/*
 * Lays a grid of square cells from a screen origin and builds a list of screen positions between a
 * start cell and an end cell. The constructor fills the static nodeGrid and nodeCollision, which
 * each new instance replaces, and converts the entry and exit grid points into positions just past
 * the grid edge. FindPath either searches over open cells with straight moves only, expanding
 * through CalcBestNode until the end is reached and then walking parent links in SetPath, or
 * builds a short direct list in SetUnrestrictedPath. Either way, path runs from the exit toward
 * the entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Doodle_Defense;

namespace Path_Finding
{
    public class Pathing
    {
        /// <summary>
        /// The order matches DirectionMagnitude, so (int)Directions.X indexes the offset for that
        /// direction.
        /// </summary>
        private enum Directions
        {
            N,
            NE,
            E,
            SE,
            S,
            SW,
            W,
            NW
        }

        public int gridWidth { get; private set; }
        public int gridHeight { get; private set; }
        public int nodeSize { get; private set; }
        public Point GridPointStart;
        public Point GridPointEnd;
        
        public Point entryPoint { get; private set; }
        public Point exitPoint { get; private set; }
        private List<Point> openList;
        private List<Point> closeList;
        private Point startingCoor;
        private Point bestChoice;
        private Point currentCoor;
        private Point endingCoor;
        private bool usingEntryPoint;
        private bool usingExitPoint;

        public static Rectangle[,] nodeCollision;
        public static Node[,] nodeGrid { get; private set; }

        /// <summary>
        /// Scratch values reused across calls: _node is filled for each neighbour before being
        /// written into nodeGrid, and pnt and curPt hold the cell being expanded.
        /// </summary>
        private Node _node;
        private Point curPt;
        private Point pnt;

        public int pathNodeCount { get; private set; }
        public List<Point> path { get; private set; }
        List<Point> DirectionMagnitude;
        List<Point> ValidMovements;

        public Pathing(int _nodeSize, Point startingPoint, int _gridWidth, int _gridHeight, Point _entryPoint, Point _exitPoint)
        {
            openList = new List<Point>();
            closeList = new List<Point>();
            DirectionMagnitude = new List<Point>() { 
                new Point(0,1), 
                new Point(1,1),
                new Point(1,0),
                new Point(1,-1),
                new Point(0,-1),
                new Point(-1,-1),
                new Point(-1,0),
                new Point(-1,1)
            };
            ValidMovements = new List<Point>();
            
            gridWidth = _gridWidth;
            gridHeight = _gridHeight;            
            nodeSize = _nodeSize;

            // Half a cell, so each pos is the centre of its rectangle. With startingPoint (20,40)
            // and nodeSize 60, cell (2,1) spans x 140 to 200 and y 100 to 160, and has pos
            // (170,130).
            int xOffset = _nodeSize / 2;
            int yOffset = _nodeSize / 2;

            path = new List<Point>();
            nodeGrid = new Node[_gridWidth, _gridHeight];
            nodeCollision = new Rectangle[_gridWidth, _gridHeight];
            

            for (int x = 0; x < gridWidth; x++)
            {
                for (int y = 0; y < gridHeight; y++)
                {
                    nodeCollision[x, y] = new Rectangle(startingPoint.X + (nodeSize * x), startingPoint.Y + (nodeSize * y), nodeSize, nodeSize);
                    nodeGrid[x, y].pos = new Point(nodeCollision[x, y].X + xOffset, nodeCollision[x, y].Y + yOffset);
                    nodeGrid[x, y].open = true;

                    nodeGrid[x, y].gridLoc = new Point(x, y);
                }
            }

            GridPointStart = _entryPoint;
            GridPointEnd = _exitPoint;

            _entryPoint = GetOffScreenLocationOfPt(startingPoint, nodeSize, _entryPoint);
            _exitPoint = GetOffScreenLocationOfPt(startingPoint, nodeSize, _exitPoint);


            // An entry or exit that converts to (0,0) is treated as unused by SetPath, until a
            // five-argument FindPath call overrides these flags.
            if (_entryPoint != Point.Zero)
                usingEntryPoint = true;
            if (_exitPoint != Point.Zero)
                usingExitPoint = true;

            exitPoint = _exitPoint;
            entryPoint = _entryPoint;
            // Only the four straight moves are enabled, so every step costs 10 and neighbours are
            // examined in the order N, E, S, W.
            SetValidMovement(true, false); // Sets to diagonals or not
            
        }

        /// <summary>
        /// Column 0 gives X -20, column 13 gives X 825, row 0 gives Y -20 and row 6 gives Y 505;
        /// other values give the cell centre. Only one axis is pushed out, because Y stays at the
        /// row centre once X has moved. With origin (20,40) and size 60, grid (0,3) becomes
        /// (-20,250).
        /// </summary>
        private Point GetOffScreenLocationOfPt(Point _GridStartingPos, int _GridNodeSize, Point pnt)
        {
            Point result = new Point(0, 0);

            int nearOffset = 20;
            int farOffset = 25;
            bool offscreenX = false;
            if (pnt.X == 0)
            {
                result.X = -nearOffset;
                offscreenX = true;
            }
            else if (pnt.X == 13)
            {
                result.X = 800 + farOffset;
                offscreenX = true;
            }
            else
            {
                result.X = _GridStartingPos.X + (pnt.X * _GridNodeSize) + _GridNodeSize / 2;
            }

            if (pnt.Y == 0)
            {
                if (!offscreenX)
                {
                    result.Y = -nearOffset;
                }
                else
                    result.Y = _GridStartingPos.Y + (pnt.Y * _GridNodeSize) + _GridNodeSize / 2;
            }
            else if (pnt.Y == 6)
            {
                if (!offscreenX)
                {
                    result.Y = (480 + farOffset);
                }
                else
                    result.Y = _GridStartingPos.Y + (pnt.Y * _GridNodeSize) + _GridNodeSize / 2;
            }
            else
            {
                result.Y = _GridStartingPos.Y + (pnt.Y * _GridNodeSize) + _GridNodeSize / 2;
            }

            return result;
        }

        private bool IsValidCoordinate(int _x, int _y)
        {
            if (_x < gridWidth && _y < gridHeight && _x >= 0 && _y >= 0)
                return true;

            return false;
        }

        /// <summary>
        /// Out-of-range coordinates fall back to cell (0,0). The start is pushed onto openList so
        /// the first CalcBestNode call has a cell to expand.
        /// </summary>
        private void SetStartingNode(int _x, int _y)
        {
            if (IsValidCoordinate(_x, _y))
            {
                startingCoor.X = _x;
                startingCoor.Y = _y;
                currentCoor = startingCoor;
                openList.Add(startingCoor);
            }
            else
            {
                startingCoor.X = startingCoor.Y = 0;
                currentCoor = startingCoor;
                openList.Add(startingCoor);
            }
        }

        private void SetEndNode(int _x, int _y)
        {
            if (IsValidCoordinate(_x, _y))
            {
                endingCoor.X = _x;
                endingCoor.Y = _y;
            }
            else
            {
                endingCoor.X = endingCoor.Y = 0;
            }
        }

        private void SetValidMovement(bool straight, bool diagonals)
        {
            ValidMovements.Clear();
            if (straight == true)
            {
                ValidMovements.Add(DirectionMagnitude[(int)Directions.N]);
                ValidMovements.Add(DirectionMagnitude[(int)Directions.E]);
                ValidMovements.Add(DirectionMagnitude[(int)Directions.S]);
                ValidMovements.Add(DirectionMagnitude[(int)Directions.W]);
            }
            if (diagonals == true)
            {

                ValidMovements.Add(DirectionMagnitude[(int)Directions.NE]);
                ValidMovements.Add(DirectionMagnitude[(int)Directions.SE]);
                ValidMovements.Add(DirectionMagnitude[(int)Directions.SW]);
                ValidMovements.Add(DirectionMagnitude[(int)Directions.NW]);
            }
        }

        /// <summary>
        /// One expansion step: it takes the lowest-F open cell, closes it and scores its open,
        /// unclosed neighbours. The arguments are overwritten by that cell, so expansion always
        /// works from it. It returns false only when the open list is empty.
        /// </summary>
        private bool CalcBestNode(int _x, int _y)
        {
            if (openList.Count != 0)
                bestChoice = openList.ElementAt(0);
            else
                return false;

            // Cells with F 0 are passed over, leaving the first open entry as the fallback;
            // because of <=, a later entry with equal F replaces an earlier one.
            foreach (Point pt in openList)
            {
                if (nodeGrid[pt.X, pt.Y].F <= nodeGrid[bestChoice.X, bestChoice.Y].F)
                    if (nodeGrid[pt.X, pt.Y].F > 0)
                        bestChoice = pt;
            }

            _x = curPt.X = pnt.X = bestChoice.X;
            _y = curPt.Y = pnt.Y = bestChoice.Y;

            openList.Remove(pnt);
            closeList.Add(pnt);

            foreach (Point dirPoint in ValidMovements)
            {
                pnt.X += dirPoint.X;
                pnt.Y += dirPoint.Y;

                if (pnt.X < gridWidth && pnt.X >= 0 && pnt.Y < gridHeight && pnt.Y >= 0 && nodeGrid[pnt.X, pnt.Y].open && !closeList.Contains(pnt))
                {
                    _node.pos = nodeGrid[pnt.X, pnt.Y].pos;
                    _node.parent = curPt;
                    _node.gridLoc = nodeGrid[pnt.X, pnt.Y].gridLoc;

                    // Each step adds 10 to G, and H is ten times the Manhattan distance to the
                    // end. A neighbour at (3,2) with end (13,0) and parent G 20 gets G 30, H 120
                    // and F 150.
                    _node.G = nodeGrid[_x, _y].G + 10;
                    _node.H = (Math.Abs(pnt.X - endingCoor.X) + Math.Abs(pnt.Y - endingCoor.Y)) * 10;
                    _node.F = _node.G + _node.H;

                    // An already open cell is overwritten, parent included, only when the new
                    // route costs the same or less.
                    if (openList.Contains(pnt))
                    {
                        if (nodeGrid[pnt.X, pnt.Y].G >= _node.G)
                            nodeGrid[pnt.X, pnt.Y] = _node;
                    }
                    else
                    {
                        openList.Add(pnt);
                        nodeGrid[pnt.X, pnt.Y] = _node;
                    }

                    // bestChoice starts as the cell just expanded, so this keeps the lowest-F
                    // neighbour, with ties going to the smaller H. FindPath uses it only to test
                    // for arrival, because the next call rescans the open list.
                    if (nodeGrid[pnt.X, pnt.Y].F < nodeGrid[bestChoice.X, bestChoice.Y].F)
                    {
                        bestChoice = pnt;
                    }
                    else if (nodeGrid[pnt.X, pnt.Y].F == nodeGrid[bestChoice.X, bestChoice.Y].F && nodeGrid[pnt.X, pnt.Y].H < nodeGrid[bestChoice.X, bestChoice.Y].H)
                    {
                        bestChoice = pnt;
                    }
                }

                pnt.X -= dirPoint.X;
                pnt.Y -= dirPoint.Y;
            }

            return true;
        }

        /// <summary>
        /// Starting from the end cell, parent links are followed back to the start, so entries run
        /// exit, end cell, ..., start cell, entry. The off-grid points appear only when their flags
        /// are set, and pathNodeCount ends equal to path.Count.
        /// </summary>
        private void SetPath()
        {
            path.Clear();
            pathNodeCount = 0;
            if (usingExitPoint)
            {
                path.Add(exitPoint);
                pathNodeCount++;
            }

            pathNodeCount++;
            path.Add(nodeGrid[currentCoor.X, currentCoor.Y].pos);


            while (currentCoor != startingCoor)
            {
                currentCoor = nodeGrid[currentCoor.X, currentCoor.Y].parent;
                path.Add(nodeGrid[currentCoor.X, currentCoor.Y].pos);
                pathNodeCount++;
            }

            if (usingEntryPoint)
            {
                path.Add(entryPoint);
                pathNodeCount++;
            }

        }

        /// <summary>
        /// The resulting path ignores blocked cells: exit, end cell, optionally one random interior
        /// cell, start cell, entry.
        /// </summary>
        private void SetUnrestrictedPath(bool uniquePoint)
        {
            path.Clear();
            pathNodeCount = 0;
            path.Add(exitPoint);
            pathNodeCount++;            
            path.Add(nodeGrid[endingCoor.X,endingCoor.Y].pos);
            if (uniquePoint)
            {
                path.Add(nodeGrid[GameMaterial.RandomNumberGenerator.GetRandInt(2, 11), GameMaterial.RandomNumberGenerator.GetRandInt(2, 5) ].pos);
                pathNodeCount++;
            }
            path.Add(nodeGrid[startingCoor.X, startingCoor.Y].pos);
            pathNodeCount+=2;
            path.Add(entryPoint);
            pathNodeCount++;
        }

        /// <summary>
        /// The result is the open cell nearest _start by Manhattan distance, with the first found
        /// in column order winning ties, or (1000,1000) when no cell is open.
        /// </summary>
        private Point FindNextClosestNode(Point _start)
        {
            Point result = new Point(1000,1000);
            int currentLowest = 1000;
            for (int i = 0; i < gridWidth; i++)
			{
                for (int j = 0; j < gridHeight; j++)
                {
                    if (nodeGrid[i, j].open)
                        if (Math.Abs(_start.X - i) + Math.Abs(_start.Y - j) < currentLowest)
                        {
                            result = new Point(i, j);
                            currentLowest = Math.Abs(_start.X - i) + Math.Abs(_start.Y - j);
                        }
                }
			}

            return result;
        }

        


        /// <summary>
        /// With restrictedToPath true this returns false without searching; otherwise it builds an
        /// unrestricted path with a random middle cell.
        /// </summary>
        public bool FindPath(Point start, Point end, bool restrictedToPath)
        {
            SetEndNode(end.X, end.Y);
            SetStartingNode(start.X, start.Y);

            if (restrictedToPath)
                return false;

            /////////// UNRESTRICTED /////////////
            SetUnrestrictedPath(true);
            return true;
        }

        public bool FindPath(Point start, Point end, bool restrictedToPath, bool _usingStartPoint, bool _usingEndPoint)
        {
            usingEntryPoint = _usingStartPoint;
            usingExitPoint = _usingEndPoint;
            openList.Clear();
            closeList.Clear();

            // Only the upper bounds are clamped; a blocked start is swapped for the nearest open
            // cell so the search can begin.
            if (start.X >= gridWidth)
                start.X = gridWidth - 1;
            if (start.Y >= gridHeight)
                start.Y = gridHeight - 1;
            if (!nodeGrid[start.X, start.Y].open)
                start = FindNextClosestNode(start);


            SetStartingNode(start.X, start.Y);
            SetEndNode(end.X, end.Y);
            if (!restrictedToPath)
            {             
                SetUnrestrictedPath(false);
                return true;
            }

            // only gets here if restricted to the path
            _node.open = true;
            // _node is the template copied into nodeGrid for every neighbour, so setting it open
            // keeps scored cells open. The loop stops when the best neighbour reported is the end
            // cell, and fails when the open list runs dry.
            while (currentCoor != endingCoor)
			{
                if (CalcBestNode(currentCoor.X, currentCoor.Y))
                    currentCoor = bestChoice;
                else
                    return false;
			}

            SetPath();

            return true;
        }

        /// <summary>
        /// The corner of cell (0,0) is subtracted and the result divided by nodeSize, without
        /// clamping. With corner (20,40) and size 60, (145,100) becomes (2,1), and any cell centre
        /// maps back to its own cell.
        /// </summary>
        public Point ConvertToGridCoor(Point _pt)
        {
            _pt.X = (_pt.X - Pathing.nodeCollision[0, 0].X) / nodeSize;
            _pt.Y = (_pt.Y - Pathing.nodeCollision[0, 0].Y) / nodeSize;

            return _pt;
        }
        /// <summary>
        /// Division truncates toward zero before clamping, so (-10,40) and (-500,40) both end at
        /// column 0.
        /// </summary>
        public Point ConvertToGridCoor(Vector2 _vt)
        {
            _vt.X = (int)(_vt.X - Pathing.nodeCollision[0, 0].X) / nodeSize;
            _vt.Y = (int)(_vt.Y - Pathing.nodeCollision[0, 0].Y) / nodeSize;
            if (_vt.X < 0)
                _vt.X = 0;
            if (_vt.X > gridWidth - 1)
                _vt.X = gridWidth - 1;
            if (_vt.Y < 0)
                _vt.Y = 0;
            if (_vt.Y > gridHeight - 1)
                _vt.Y = gridHeight - 1;
            return new Point((int)_vt.X, (int)_vt.Y); 
        }

        /// <summary>
        /// Runs a fresh restricted search from grid (0,6) to (13,0), which overwrites path and the
        /// search state. It returns the path cell nearest by Manhattan distance to the cell under
        /// _vt, or to the nearest open cell when that cell is blocked. Ties go to the entry nearer
        /// the end cell.
        /// </summary>
        public Point FindClosestDefaultPath(Vector2 _vt)
        {
            Point result = ConvertToGridCoor(_vt);
            if (!Pathing.nodeGrid[result.X,result.Y].open)
                result = FindNextClosestNode(result);

            Point closest = new Point(1000,1000);
            int currentLowest = 1000;

            // set so path points are 0 - gridWidth
            FindPath(new Point(0, 6), new Point(13, 0), true, false, false);
            List<Point> gridPath = new List<Point>(path);
            for (int i = 0; i < gridPath.Count; i++)
            {
                gridPath[i] = ConvertToGridCoor(gridPath[i]);                
            }
            
            foreach (Point pt in gridPath)
            {
                if ((Math.Abs(pt.X - result.X) + Math.Abs(pt.Y - result.Y)) < currentLowest)
                {
                    closest.X = pt.X;
                    closest.Y = pt.Y;
                    currentLowest = Math.Abs(pt.X - result.X) + Math.Abs(pt.Y - result.Y);
                }
            }
            return closest;
        }
    }
}
