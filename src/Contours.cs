/*
 * Turns rows of x, y and value into a rectangular value array, traces contour lines at the given
 * levels, and can write and plot them under OUT/contourDir. ContourPrep keeps the levels in a
 * field that ContourPopCalc reads, so ContourPrep has to run first. Otherwise ContourPopCalc meets
 * a null field and throws. ContourPopCalc then sums the population and housing of the points
 * enclosed at each level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using wContour;

namespace RANGG_V10
{
    class Contours
    {
        private double[] levels;        // contour levels of the last ContourPrep

        // Traces the contour lines of the airport grid (rows of X, Y, dB) at each level, writing them and their plot on request
        public List<PolyLine> ContourPrep(double[,] aptGrid, double[] contourLevels, string contourDir, string caseIndex, double[,] runwayGeo, int plotFlag, string[,] caseListing, int printFlag)
        {
            // ContourPopCalc groups lines by exactly these values, so it relies on the same array
            // that went to TracingContourLines.
            levels = contourLevels;
            double[] xAxis = new double[aptGrid.GetLength(0)];
            double[] yAxis = new double[aptGrid.GetLength(0)];
            for (int i = 0; i < aptGrid.GetLength(0); i++)
            {
                xAxis[i] = aptGrid[i, 0];
                yAxis[i] = aptGrid[i, 1];
            }
            // The axes are made distinct and ascending because BinarySearch below needs sorted
            // input. For example, rows (0,0), (10,0), (0,5) and (10,5) give xAxis {0,10}, yAxis
            // {0,5} and a 2x2 array.
            xAxis = xAxis.Distinct().OrderBy(x => x).ToArray();
            yAxis = yAxis.Distinct().OrderBy(y => y).ToArray();

            double[,] values = new double[yAxis.GetLength(0), xAxis.GetLength(0)];
            for (int i = 0; i < aptGrid.GetLength(0); i++)
            {
                // The array is indexed [y, x]. A grid point with no row keeps 0, and a repeated
                // (x, y) row overwrites the earlier one.
                values[Array.BinarySearch(yAxis, aptGrid[i, 1]), Array.BinarySearch(xAxis, aptGrid[i, 0])] = aptGrid[i, 2];
            }

            List<PolyLine> lines = Contour.TracingContourLines(values, xAxis, yAxis, contourLevels);

            if (printFlag == 1 || plotFlag == 1)
            {
                // SetCurrentDirectory throws if OUT does not exist under the current directory.
                // CreateDirectory leaves an existing contourDir as it is.
                Directory.SetCurrentDirectory("OUT");
                Directory.CreateDirectory(contourDir);
                Directory.SetCurrentDirectory(contourDir);

                Outputs Print = new Outputs();
                if (printFlag == 1)
                    Print.WriteContours(lines, contourLevels, caseIndex, caseListing);
                if (plotFlag == 1)
                    Print.PrintCharts(lines, contourLevels, caseIndex, caseListing);
                // These two steps up undo the two moves into OUT and contourDir.
                Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory())); // going one directory level up
                Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory())); // and again
            }
            return lines;
        }

        // Sums pop and housing (columns 2 and 3) of the points inside each level's contour: inside an odd number of its lines
        public double[,] ContourPopCalc(double[,] popData, List<PolyLine> contourLines)
        {
            double[,] popCounts = new double[levels.GetLength(0), 2];
            for (int j = 0; j < levels.GetLength(0); j++)
            {
                List<PolyLine> levelLines = contourLines.Where(l => l.Value == levels[j]).ToList();
                for (int i = 0; i < popData.GetLength(0); i++)
                {
                    // A point counts only when it lies inside an odd number of this level's lines.
                    // A point inside an outer ring but also inside a hole in it crosses 2 lines
                    // and is left out.
                    if (levelLines.Count(l => Inside(l.PointList, popData[i, 0], popData[i, 1])) % 2 == 1)
                    {
                        popCounts[j, 0] = popCounts[j, 0] + popData[i, 2];
                        popCounts[j, 1] = popCounts[j, 1] + popData[i, 3];
                    }
                }
            }
            return popCounts;
        }

        // Crossing test of a point against a closed line
        private bool Inside(List<PointD> line, double x, double y)
        {
            bool inside = false;
            // j trails i, so each pass tests the edge from line[j] to line[i], and the first pass
            // tests the closing edge from the last point to the first.
            for (int i = 0, j = line.Count - 1; i < line.Count; j = i++)
            {
                // The first test keeps only edges that straddle the horizontal through y, which
                // also rules out horizontal edges and their zero divisor. The second test counts
                // crossings to the right of x. For the square (0,0),(2,0),(2,2),(0,2) and the
                // point (1,1), only the edge at x=2 crosses, so the point is inside.
                if ((line[i].Y > y) != (line[j].Y > y) && x < (line[j].X - line[i].X) * (y - line[i].Y) / (line[j].Y - line[i].Y) + line[i].X)
                    inside = !inside;
            }
            return inside;
        }
    }
}
