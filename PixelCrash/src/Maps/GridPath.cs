using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace PixelCrash.Maps
{
    /// <summary>
    /// An exit from a grid cell; y grows downwards. Opposites differ in the lowest bit.
    /// </summary>
    public enum CellConnection
    {
        Left, Right, Up, Down
    }

    public class GridCell
    {
        /// <summary>
        /// The exits open from this cell.
        /// </summary>
        public HashSet<CellConnection> Connections { get; } = new HashSet<CellConnection>();
    }

    /// <summary>
    /// A grid of cells joined to their neighbours, indexed Grid[x, y], from the start cell From
    /// to the end cell To.
    /// </summary>
    public class GridPath
    {
        private static readonly int[] dx = { -1, 1, 0, 0 }, dy = { 0, 0, -1, 1 };

        public GridCell[,] Grid { get; private set; }
        public Point From { get; private set; }
        public Point To { get; internal set; }

        internal GridPath(int width, int height, Point from)
        {
            Grid = new GridCell[width, height];
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    Grid[x, y] = new GridCell();
            From = To = from;
        }

        /// <summary>
        /// Joins count more pairs of neighbouring cells, each picked by random from the exits not
        /// yet open; stops early when none is left. A one-way link is listed by its first cell only.
        /// </summary>
        public void AddRandomConnections(int count, Random random, bool oneWay)
        {
            for (int i = 0; i < count; i++)
            {
                List<KeyValuePair<Point, CellConnection>> free = new List<KeyValuePair<Point, CellConnection>>();
                for (int x = 0; x < Grid.GetLength(0); x++)
                    for (int y = 0; y < Grid.GetLength(1); y++)
                        for (CellConnection c = CellConnection.Left; c <= CellConnection.Down; c++)
                        {
                            Point next;
                            if (TryStep(new Point(x, y), c, out next) && !Grid[x, y].Connections.Contains(c))
                                free.Add(new KeyValuePair<Point, CellConnection>(new Point(x, y), c));
                        }
                if (free.Count == 0)
                    return;
                var pick = free[random.Next(free.Count)];
                Link(pick.Key, pick.Value, oneWay);
            }
        }

        /// <summary>
        /// The neighbour through exit c, and whether it lies on the grid.
        /// </summary>
        internal bool TryStep(Point p, CellConnection c, out Point next)
        {
            next = new Point(p.X + dx[(int)c], p.Y + dy[(int)c]);
            return next.X >= 0 && next.Y >= 0 && next.X < Grid.GetLength(0) && next.Y < Grid.GetLength(1);
        }

        internal void Link(Point p, CellConnection c, bool oneWay)
        {
            Point next;
            TryStep(p, c, out next);
            Grid[p.X, p.Y].Connections.Add(c);
            if (!oneWay)
                Grid[next.X, next.Y].Connections.Add((CellConnection)((int)c ^ 1));
        }
    }
}
