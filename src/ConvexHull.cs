/*
 * Computes a convex hull through the IConvexHullAlgorithm interface, using a Graham scan over
 * DoublePoint values. Duplicate points are dropped, the rest are sorted by angle around a pivot,
 * and a stack keeps only the points that make left turns.
 */
using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace RANGG_V10
{
    public interface IConvexHullAlgorithm
    {
        List<DoublePoint> FindHull(List<DoublePoint> points);
    }

    public class DoublePoint
    {
        public double X;
        public double Y;

        public DoublePoint(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    // Graham scan: returns the hull's vertices counter-clockwise from the lowest point, the first not repeated at the end
    public class GrahamConvexHull : IConvexHullAlgorithm
    {
        public List<DoublePoint> FindHull(List<DoublePoint> points)
        {
            // Duplicates match only on exact X and Y equality; fewer than three distinct points
            // come back unchanged.
            List<DoublePoint> distinct = points.GroupBy(p => new { p.X, p.Y }).Select(g => g.First()).ToList();
            if (distinct.Count < 3)
                return distinct;

            // The lowest point, with the smallest X on ties, puts every other point at an angle
            // from 0 to π.
            DoublePoint pivot = distinct.OrderBy(p => p.Y).ThenBy(p => p.X).First();
            List<DoublePoint> sorted = distinct.Where(p => p != pivot)
                .OrderBy(p => Math.Atan2(p.Y - pivot.Y, p.X - pivot.X))
                .ThenBy(p => Math.Pow(p.X - pivot.X, 2) + Math.Pow(p.Y - pivot.Y, 2)).ToList();

            List<DoublePoint> hull = new List<DoublePoint> { pivot };
            foreach (DoublePoint p in sorted)
            {
                // A zero or negative cross product means a right turn or a straight line, so the
                // middle point is dropped. For example, (0,0), (1,0), (2,0) gives 1·0 − 0·2 = 0,
                // which removes (1,0).
                while (hull.Count > 1 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0)
                    hull.RemoveAt(hull.Count - 1);
                hull.Add(p);
            }
            return hull;
        }

        private static double Cross(DoublePoint o, DoublePoint a, DoublePoint b)
        {
            return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
        }
    }
}
