// Stand-in for the wContour library's contour tracing (no registry here serves wContour), written from its caller
// Contours.ContourPrep: marching squares over a rectangular grid, the segments joined into closed lines.
using System;
using System.Collections.Generic;
using System.Linq;

namespace wContour
{
    public static class Contour
    {
        // values[j, i] is the value at (x[i], y[j]); x and y ascending. Returns the lines of each level in turn, each closed
        // (first point repeated at the end); a line that reaches the edge of the grid is closed along the edge, as if the
        // grid were surrounded by values below every level. Lines run clockwise around the higher values.
        public static List<PolyLine> TracingContourLines(double[,] values, double[] x, double[] y, double[] levels)
        {
            int nx = x.Length + 2, ny = y.Length + 2;
            double low = Math.Min(levels.Min(), values.Cast<double>().Min()) - 1;
            double[,] v = new double[nx, ny];
            double[] px = new double[nx], py = new double[ny];
            for (int i = 0; i < nx; i++)
                px[i] = x[Math.Max(0, Math.Min(i - 1, x.Length - 1))];
            for (int j = 0; j < ny; j++)
                py[j] = y[Math.Max(0, Math.Min(j - 1, y.Length - 1))];
            for (int i = 0; i < nx; i++)
                for (int j = 0; j < ny; j++)
                    v[i, j] = (i == 0 || j == 0 || i == nx - 1 || j == ny - 1) ? low : values[j - 1, i - 1];

            List<PolyLine> lines = new List<PolyLine>();
            foreach (double level in levels)
            {
                // An edge where a line crosses, keyed by its number, leads to the edge where the line leaves the next cell
                Dictionary<int, int> next = new Dictionary<int, int>();
                Dictionary<int, PointD> point = new Dictionary<int, PointD>();
                int[] from = { 0, 1, 3, 0 }, to = { 1, 2, 2, 3 };
                for (int i = 0; i < nx - 1; i++)
                {
                    for (int j = 0; j < ny - 1; j++)
                    {
                        // Corners counter-clockwise from the lower left; edge k joins corner k to corner k + 1
                        int[,] corner = { { i, j }, { i + 1, j }, { i + 1, j + 1 }, { i, j + 1 } };
                        int[] edge = { 2 * (j * nx + i), 2 * (j * nx + i + 1) + 1, 2 * ((j + 1) * nx + i), 2 * (j * nx + i) + 1 };
                        bool[] high = new bool[4];
                        for (int k = 0; k < 4; k++)
                            high[k] = v[corner[k, 0], corner[k, 1]] >= level;

                        bool saddle = high[0] == high[2] && high[1] == high[3] && high[0] != high[1];
                        bool centreHigh = (v[i, j] + v[i + 1, j] + v[i + 1, j + 1] + v[i, j + 1]) / 4 >= level;
                        for (int k = 0; k < 4; k++)
                        {
                            if (high[k] || !high[(k + 1) % 4])
                                continue;
                            // The line enters on edge k (low to high); it leaves on the edge that goes high to low
                            int leave = Enumerable.Range(0, 4).First(e => high[e] && !high[(e + 1) % 4]);
                            if (saddle)
                                leave = centreHigh ? (k + 3) % 4 : (k + 1) % 4;
                            next[edge[k]] = edge[leave];
                        }
                        for (int k = 0; k < 4; k++)
                        {
                            // Each edge is interpolated from its lower-left end, so that both cells beside it get one point
                            int a = from[k], b = to[k];
                            if (high[a] != high[b] && !point.ContainsKey(edge[k]))
                            {
                                double va = v[corner[a, 0], corner[a, 1]], vb = v[corner[b, 0], corner[b, 1]];
                                double t = (level - va) / (vb - va);
                                point[edge[k]] = new PointD
                                {
                                    X = px[corner[a, 0]] + t * (px[corner[b, 0]] - px[corner[a, 0]]),
                                    Y = py[corner[a, 1]] + t * (py[corner[b, 1]] - py[corner[a, 1]])
                                };
                            }
                        }
                    }
                }

                while (next.Count > 0)
                {
                    PolyLine line = new PolyLine { Value = level };
                    int start = next.Keys.First(), at = start;
                    do
                    {
                        PointD p = point[at];
                        PointD last = line.PointList.LastOrDefault();
                        if (last == null || last.X != p.X || last.Y != p.Y)
                            line.PointList.Add(p);
                        int after = next[at];
                        next.Remove(at);
                        at = after;
                    } while (at != start);
                    PointD first = line.PointList[0], end = line.PointList[line.PointList.Count - 1];
                    if (end.X == first.X && end.Y == first.Y)
                        line.PointList.RemoveAt(line.PointList.Count - 1);
                    line.PointList.Add(first);
                    lines.Add(line);
                }
            }
            return lines;
        }
    }
}
