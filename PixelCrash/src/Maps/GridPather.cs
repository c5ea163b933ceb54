using Indigo.Framework.Random;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace PixelCrash.Maps
{
    public static class GridPather
    {
        /// <summary>
        /// Joins every cell of a width×height grid into a tree by a random depth-first walk from
        /// start, the same for the same seed. To is the cell deepest in that tree.
        /// </summary>
        public static GridPath GetPath(int width, int height, int seed, Point start)
        {
            MersenneTwister random = new MersenneTwister(seed);
            GridPath path = new GridPath(width, height, start);
            bool[,] seen = new bool[width, height];
            seen[start.X, start.Y] = true;
            // The stack holds the tree path from start to the cell on top.
            Stack<Point> stack = new Stack<Point>();
            stack.Push(start);
            int deepest = 1;
            while (stack.Count > 0)
            {
                Point p = stack.Peek(), next;
                List<CellConnection> open = new List<CellConnection>();
                for (CellConnection c = CellConnection.Left; c <= CellConnection.Down; c++)
                    if (path.TryStep(p, c, out next) && !seen[next.X, next.Y])
                        open.Add(c);
                if (open.Count == 0)
                {
                    stack.Pop();
                    continue;
                }
                CellConnection dir = open[random.Next(open.Count)];
                path.Link(p, dir, false);
                path.TryStep(p, dir, out next);
                seen[next.X, next.Y] = true;
                stack.Push(next);
                if (stack.Count > deepest)
                {
                    deepest = stack.Count;
                    path.To = next;
                }
            }
            return path;
        }
    }
}
