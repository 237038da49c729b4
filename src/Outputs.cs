/*
 * Writes analysis results to comma-separated files and a PNG chart in the current working
 * directory. File names are built from schedule or geometry labels, case labels or noise levels.
 * Most writers emit one header line and then one row per case, taking the case label from column 0
 * of caseListing; when a case has no data, only its label is written. RunwayGrids also rotates and
 * shifts per-runway grids before writing them. ContribGrid steps into OUT/Contributions and back
 * up two levels, so OUT must exist under the current directory.
 */
using System;
using System.Linq;
using wContour;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms.DataVisualization.Charting;

namespace RANGG_V10
{
    class Outputs
    {
        public Outputs() {}
        // Function for writing contours for analysis and plotting
        public void WriteContours(List<PolyLine> listOut, double[] contours, string caseIndex, string[,] caseListing)
        {
            // Writes one file per contour level, named from columns 1 and 2 of the case row chosen
            // by caseIndex plus the level. For example, level 65 gives
            // Contours_<col1>_<col2>_65.csv.
            for (int i = 0; i < contours.GetLength(0); i++)
            {
                using (StreamWriter contOut = new StreamWriter("Contours_" + caseListing[Convert.ToInt16(caseIndex), 1] + "_" 
                    + caseListing[Convert.ToInt16(caseIndex), 2] + "_" + contours[i] + ".csv"))
                {
                    contOut.WriteLine("X (nmi), Y(nmi)");
                    for (int j = 0; j < listOut.Count; j++)
                    {
                        // Polylines are matched to the level by exact double equality. Each
                        // matching polyline is written as one line with its level and point count,
                        // followed by its points, so a reader can split the file back into
                        // separate lines.
                        if (listOut[j].Value == contours[i])
                        {
                            contOut.WriteLine("{0}, {1}", listOut[j].Value, listOut[j].PointList.Count);
                            for (int k = 0; k < listOut[j].PointList.Count; k++)
                            {
                                contOut.WriteLine("{0}, {1}", listOut[j].PointList[k].X, listOut[j].PointList[k].Y);
                            }

                        }
                    }
                }
            }
        }
        // Function for writing geo metrics to output
        public void WriteGeoMetrics(double[][] arcLen, double[][] perimIn, int[][] vertices, double[][] dispersionIn, double[][] girthIn, double[][] detourIn,
            double[][] proxIn, double[][] spinIn, double[][] cohesIn, double[][] depIn, double[] level, int totalCases, string[,] caseListing)
        {
            // The header repeats a block of ten metric columns for each level. Each case row then
            // writes ten values per level in the same order, ending with a trailing comma.
            using (StreamWriter geoWrite = new StreamWriter("GeoMetrics.csv"))
            {
                geoWrite.Write("Case,");
                for (int i = 0; i < level.GetLength(0); i++)
                {
                    geoWrite.Write("ArcLength {0} (nmi) , Perimeter Index {0} , Vertices {0}, Dispersion Index {0}, Girth Index {0}, Detour Index {0}, Proximity Index {0}, Spin Index {0}, Cohesion Index {0}, Depth Index {0},", level[i]);
                }
                for (int i = 0; i < totalCases; i++)
                {
                    geoWrite.WriteLine();
                    geoWrite.Write("{0},", caseListing[i, 0]);
                    // A null arcLen entry leaves the row with just its label. The inner count
                    // comes from arcLen, so the other nine arrays need at least as many entries
                    // for that case.
                    for (int j = 0; j < (arcLen[i]?.GetLength(0) ?? 0); j++)
                    {
                        geoWrite.Write("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9},", arcLen[i][j],
                            perimIn[i][j], vertices[i][j], dispersionIn[i][j], girthIn[i][j], detourIn[i][j], proxIn[i][j], 
                            spinIn[i][j], cohesIn[i][j], depIn[i][j]);
                    }

                }
            }
        }
        // Function for writing radial points
        public void WriteRadialPoints(double[][][,] radialPoints, int totalcases, double[] levelList, string[,] caseListing)
        {
            // Writes one file per level. The header lists column 0 of the first case's points for
            // that level, and each case row lists column 1 of its own points. Headings line up
            // with a case only when its points come in the same order as case 0's.
            for (int j = 0; j < levelList.GetLength(0); j++)
            {
            using (StreamWriter radialWrite = new StreamWriter("RadialPoints_" + levelList[j] + ".csv"))
            {
                
                radialWrite.Write("Case,");
                for (int i = 0; i < (radialPoints[0]?[j]?.GetLength(0) ?? 0); i++)
                {
                    
                    radialWrite.Write("{0},", radialPoints[0][j][i, 0]);
                }
                for (int i = 0; i < totalcases; i++)
                {
                    radialWrite.WriteLine();
                    radialWrite.Write("{0},", caseListing[i, 0]);
                    for (int k = 0; k < (radialPoints[i]?[j]?.GetLength(0) ?? 0); k++)
                    {
                        radialWrite.Write("{0},", radialPoints[i][j][k, 1]);
                    }
                }
            }
            }
        }
        // Function for outputting new grid with rotation and transformation
        public double[][,] RunwayGrids(double[][,] gridOut, double[,] runwayNFO, string schedNam, string geoName)
        {
            // Every output grid is allocated with the row count of the first grid.
            int gridNumRows = gridOut[0].GetLength(0);
            double[][,] gridOutNew = new double[gridOut.GetLength(0)][,];
            double rot, Xtrans, Ytrans;
            for (int i = 0; i < gridOut.GetLength(0); i++)
            {
                gridOutNew[i] = new double [gridNumRows, 3];
                // The angle in degrees comes from column 3 of the runway row with the same index.
                // Points turn counterclockwise about the origin, so at 90 degrees (1, 0) becomes
                // about (0, 1).
                rot = runwayNFO[i, 3];
                for (int j = 0; j < gridNumRows; j++)
                {
                    gridOutNew[i][j, 0] = gridOut[i][j, 0] * Math.Cos(rot * Math.PI / 180) - gridOut[i][j, 1] * Math.Sin(rot * Math.PI / 180);
                    gridOutNew[i][j, 1] = gridOut[i][j, 0] * Math.Sin(rot * Math.PI / 180) + gridOut[i][j, 1] * Math.Cos(rot * Math.PI / 180);
                    gridOutNew[i][j, 2] = gridOut[i][j, 2];
                }
            }
            double[][,] gridOutNew2 = new double[gridOut.GetLength(0)][,];
            // Translation by columns 1 and 2 comes after rotation, so the offset itself is not
            // rotated. Rounding to four decimals removes tiny residues such as the 6e-17 left by
            // cos(90 degrees).
            for (int k = 0; k < gridOut.GetLength(0); k++)
            {
                int gridOutCols = 3;
                gridOutNew2[k] = new double[gridNumRows, gridOutCols];
                Xtrans = runwayNFO[k, 1];
                Ytrans = runwayNFO[k, 2];
                for (int j = 0; j < gridNumRows; j++)
                {
                    gridOutNew2[k][j, 0] = Math.Round(gridOutNew[k][j, 0] + Xtrans, 4);
                    gridOutNew2[k][j, 1] = Math.Round(gridOutNew[k][j, 1] + Ytrans, 4);
                    gridOutNew2[k][j, 2] = gridOutNew[k][j, 2];

                }
            }
            
            for (int i = 0; i < gridOut.GetLength(0); i++)
            {
                // Column 0 of runwayNFO labels the runway in the file name. The grid's third
                // column, written as DNL, passes through unchanged.
                using (StreamWriter runwayOut = new StreamWriter("DNLGrid_" + schedNam + "_" + geoName + "_" + runwayNFO[i, 0] + ".csv"))
                {
                    runwayOut.WriteLine("X (nmi), Y(nmi), DNL (dB)");
                    int gridOutSize = gridOut[i].GetLength(0);
                    for (int j = 0; j < gridOutSize; j++)
                    {
                        runwayOut.WriteLine("{0}, {1}, {2}", gridOutNew2[i][j, 0], gridOutNew2[i][j, 1], gridOutNew2[i][j, 2]);
                    }
                }
            }
            return gridOutNew2;
        }

        // Function for printing airport grid
        public void AirportGrids(double[,] gridOut, string schedName, string geoName, string caseIndex)
        {
                // Writes the x, y and DNL rows exactly as given, without changing the coordinates.
                using (StreamWriter runwayOut = new StreamWriter("AptDNLGrid_" + caseIndex + "_" + schedName + "_" + geoName + ".csv"))
            {
                runwayOut.WriteLine("X (nmi), Y(nmi), DNL (dB)");
                for (int j = 0; j < gridOut.GetLength(0); j++)
                {
                    runwayOut.WriteLine("{0}, {1}, {2}", gridOut[j, 0], gridOut[j, 1], gridOut[j, 2]);
                }
            }
            
        }

        // Function for writing areas for analysis and plotting
        public void WriteArea(double[][] area, double[][] length, double[][] width, double[] level, int totalCases, string[,] caseListing)
        {
            // Writes only the area values, one column per level.
            using (StreamWriter areaOut = new StreamWriter("Areas.csv"))
            {
                areaOut.Write("Case,");
                for (int i = 0; i < level.GetLength(0); i++)
                {
                    areaOut.Write("Area {0} (nmi^2), ", level[i]);
                }
                for (int i = 0; i < totalCases; i++)
                {
                    areaOut.WriteLine();
                    areaOut.Write("{0},", caseListing[i, 0]);
                    for (int j = 0; j < (area[i]?.GetLength(0) ?? 0); j++)
                    {
                        areaOut.Write("{0},", area[i][j]);
                    }
                }
            }
        }
        // Creates points output for further analysis
        public void WritePoints(string[,] pointsArray)
        {
            // Column 0 of each row is the case label. The header numbers the remaining columns
            // from 0, so a 4-column array gives "Case,0,1,2,".
            using (StreamWriter pointsOut = new StreamWriter("LocalPointsOUT.csv"))
            {
                pointsOut.Write("Case,");
                for (int i = 0; i<pointsArray.GetLength(1)-1; i++)
                {
                    pointsOut.Write("{0},", i);
                }
                for (int i = 0; i < pointsArray.GetLength(0); i++)
                {
                    pointsOut.WriteLine();
                    pointsOut.Write("{0},", pointsArray[i, 0]);
                  for (int j = 1; j < pointsArray.GetLength(1); j++)
                    {
                        pointsOut.Write("{0},", pointsArray[i, j]);
                    }
                }
            }
        }

        public void ContribAverage(double[,] averages, string[] classes)
        {
            // Rows are classes and columns are cases, so classes needs at least as many names as
            // averages has rows. Unlike the other writers, each row ends with its own line break.
            using (StreamWriter contribOut = new StreamWriter("Contribution_Averages.csv"))
            {
                contribOut.Write("Class,");
                for (int i = 0; i < averages.GetLength(1); i++)
                {
                    contribOut.Write("Contribution Case {0},", i);
                }
                contribOut.WriteLine();
                for (int i = 0; i < averages.GetLength(0); i++)
                {
                    contribOut.Write("{0},", classes[i]);
                    for (int j = 0; j < averages.GetLength(1); j++)
                    {
                        contribOut.Write("{0},", averages[i, j]);
                    }
                    contribOut.WriteLine();
                }
            }
        }
        // Function for writing class contribution grid
        public void ContribGrid(double[,] contributions, string schedName, string geoName, string caseIndex, string[] classes)
        {
            
            // OUT must already exist under the current directory. CreateDirectory does nothing
            // when Contributions already exists.
            Directory.SetCurrentDirectory("OUT");
            Directory.CreateDirectory("Contributions");
            Directory.SetCurrentDirectory("Contributions");
            
            using (StreamWriter conWrite = new StreamWriter("Contributions" + caseIndex + "_" + schedName + "_" + geoName + ".csv"))
            {
                conWrite.Write("X (nmi), Y (nmi),");
                for (int i = 0; i < classes.GetLength(0); i++)
                {
                    conWrite.Write("{0},", classes[i]);
                }
                for (int i = 0; i < contributions.GetLength(0); i++)
                {
                    conWrite.WriteLine();
                    conWrite.Write("{0}, {1},", contributions[i, 0], contributions[i, 1]);
                    // Columns 0 and 1 are coordinates, and class k's value is read from column k +
                    // 2. So contributions needs two more columns than there are classes.
                    for (int j = 0; j < classes.GetLength(0); j++)
                    {
                        conWrite.Write("{0},",contributions[i, j+2]);
                    }
                }
            }
            // These two parent steps undo the two folder changes above, returning to the directory
            // that was current before the call.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
        }

        public void PrintCharts(List<PolyLine> listOut, double[] contours, string caseIndex, string[,] caseListing)
        {
            // Bounds start at the opposite extremes so that the first point sets them.
            double xMax = double.MinValue, xMin = double.MaxValue, yMax = double.MinValue, yMin = double.MaxValue;
            using (Chart chtLine = new Chart())
            {
                chtLine.ChartAreas.Add(new ChartArea());

                //create a series that will contain the line chart data
                for (int i = 0; i < listOut.Count; i++)
                {
                    Series seriesA = new Series();
                    for (int j = 0; j < listOut[i].PointList.Count; j++)
                    {
                        seriesA.Points.AddXY(listOut[i].PointList[j].X, listOut[i].PointList[j].Y);
                        if (xMax < listOut[i].PointList[j].X) xMax = listOut[i].PointList[j].X;
                        if (xMin > listOut[i].PointList[j].X) xMin = listOut[i].PointList[j].X;
                        if (yMax < listOut[i].PointList[j].Y) yMax = listOut[i].PointList[j].Y;
                        if (yMin > listOut[i].PointList[j].Y) yMin = listOut[i].PointList[j].Y;
                    }
                    //Define the plotting style of the series
                    seriesA.ChartType = SeriesChartType.Line;
                    //dump the series A data into chtLine
                    chtLine.Series.Add(seriesA);
                }
                double ratio;
                // The height is scaled from the chart width by the y-to-x span ratio, so both axes
                // share one scale. For example, spans of 10 in x and 5 in y with width 400 give
                // height 200. A zero x span, or no points, gives a non-finite ratio, and
                // Convert.ToInt32 then throws.
                ratio = (yMax - yMin) / (xMax - xMin);
                chtLine.Height = Convert.ToInt32(chtLine.Width * ratio);
                chtLine.ChartAreas[0].AxisX.LabelStyle.Format = "d";
                // The image is named from columns 0, 1 and 2 of the case row chosen by caseIndex.
                chtLine.SaveImage("Plot" + "_" + caseListing[Convert.ToInt16(caseIndex), 0] + "_" 
                    + caseListing[Convert.ToInt16(caseIndex), 1] + "_" + caseListing[Convert.ToInt16(caseIndex), 2] +  ".png", ChartImageFormat.Png);
            }
        }
        // Function for writing population metrics for analysis and plotting
        public void WritePop(double[][,] popCts, double[] level, int totalCases, string[,] caseListing)
        {
            // Writes one header column per level, and for each case writes column 0 of each
            // level's row of counts.
            using (StreamWriter popCtsOut = new StreamWriter("PopulationOUT.csv"))
            {
                popCtsOut.Write("Case,");
                for (int i = 0; i < level.GetLength(0); i++)
                {
                    popCtsOut.Write("Pop. Exposed {0},", level[i]);
                }
                for (int i = 0; i < totalCases; i++)
                {
                    popCtsOut.WriteLine();
                    popCtsOut.Write("{0},", caseListing[i, 0]);
                    for (int j = 0; j < (popCts[i]?.GetLength(0) ?? 0); j++)
                    {
                        popCtsOut.Write("{0},", popCts[i][j, 0]);
                    }
                }
            }
        }
        // Function for population metrics: 1 = grid, 2 = centroid, otherwise whole area
        public void WritePop(double[][,] popCts, double[] level, int totalCases, string[,] caseListing, int popID)
        {
            // Any other popID writes the same file name as the overload without popID. The
            // StreamWriter overwrites it if both run in the same directory.
            string popOutSelect;
            if (popID == 1) popOutSelect = "PopulationGridOUT.csv";
            else if (popID == 2) popOutSelect = "PopulationCentroidOUT.csv";
            else popOutSelect = "PopulationOUT.csv";

            using (StreamWriter popCtsOut = new StreamWriter(popOutSelect))
            {
                popCtsOut.Write("Case,");
                for (int i = 0; i < level.GetLength(0); i++)
                {
                    popCtsOut.Write("Pop. Exposed {0},", level[i]);
                }
                for (int i = 0; i < totalCases; i++)
                {
                    popCtsOut.WriteLine();
                    popCtsOut.Write("{0},", caseListing[i, 0]);
                    for (int j = 0; j < (popCts[i]?.GetLength(0) ?? 0); j++)
                    {
                        popCtsOut.Write("{0},", popCts[i][j, 0]);
                    }
                }
            }
        }
    }
}
