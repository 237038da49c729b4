/*
 * Runs Program end to end through ExampleRun, each test on its own fresh copy of example/, after
 * changing rows of Settings.csv or rewriting input CSVs. The output is then checked against a hand
 * computation from the schedule and noise reports, against another run with other settings, or
 * against rules the output must keep: closed contours, falling areas, shares that add up to 100.
 * Dnl, Grid and Falls are the shared helpers. ExampleRun.Run changes the process's current
 * directory and Console.Out while Program runs, so tests must not overlap.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace RANGG_V10.Tests
{
    // Program.Run on a copy of example/: two cases (schedules Base and Growth) on the Cross geometry, whose runway 1 is
    // turned by 90 degrees and moved to (0.5, 0.5), so that a world point (X, Y) is that runway's own point (Y - 0.5, 0.5 - X)
    public class ProgramTests
    {
        // DNL of the Base schedule's operations on one runway at a point of the runway's own grid, by hand from the schedule
        // and the noise reports (whose grid the mirror flag extends to negative Y); arrivals and departures scaled by the shares
        static double Dnl(ExampleRun run, int runway, double x, double y, double arrivalShare = 1, double departureShare = 1)
        {
            // Sum of sound energy, 10^(SEL/10), weighted by operation counts; a night operation
            // counts ten times, so ArrDay 12 and ArrNight 1 give a weight of 22.
            double energy = 0;
            foreach (string[] op in run.Csv("IN/FlightSchedules/FlightSchedule_Base.csv").Skip(1).Where(o => o[1] == runway.ToString()))
            {
                // Single needs exactly one noise-report row whose X and |Y| cells read the same as
                // x.ToString() and |y|.ToString(); the report holds only Y ≥ 0, so the absolute
                // value stands in for the mirrored half.
                string[] sel = run.Csv("AircraftDBS/" + op[0] + "_noisereport.csv").Single(r => r[0] == x.ToString() && r[1] == Math.Abs(y).ToString());
                // The arrival term uses the column picked by the schedule's Stage field (Stage 1
                // gives column 2); the departure term uses the row's last column.
                energy += arrivalShare * (double.Parse(op[4]) + 10 * double.Parse(op[5])) * Math.Pow(10, double.Parse(sel[1 + int.Parse(op[6])]) / 10)
                    + departureShare * (double.Parse(op[2]) + 10 * double.Parse(op[3])) * Math.Pow(10, double.Parse(sel[sel.Length - 1]) / 10);
            }
            // Dividing the energy by the seconds in a day turns the weighted sum into a day-night
            // average level.
            return 10 * Math.Log10(energy) - 10 * Math.Log10(24 * 3600);
        }

        /// <summary>
        /// Single throws if the output grid has no node at (x, y), or more than one.
        /// </summary>
        static string[] Grid(ExampleRun run, string file, double x, double y)
        {
            return run.Csv("OUT/" + file).Single(r => r[0] == x.ToString() && r[1] == y.ToString());
        }

        /// <summary>
        /// Strictly decreasing; a failure message lists all the values.
        /// </summary>
        static void Falls(double[] values)
        {
            for (int i = 1; i < values.Length; i++)
                Assert.True(values[i] < values[i - 1], string.Join(", ", values));
        }

        [Fact]
        public void RunwayAndAirportGridsAgreeWithAHandComputation()
        {
            ExampleRun run = new ExampleRun().Setting(25, 0).Setting(19, 0).Run();    // no class operations, no rounding
            Assert.DoesNotContain("failed", run.Printed);
            // Includes points with negative coordinates, so that runway 1's own Y, 0.5 - X, is
            // negative at (1, 1.5) and needs the mirrored report.
            double[][] points = { new[] { 0.0, 0.0 }, new[] { 1.0, 1.5 }, new[] { -1.0, -0.5 }, new[] { 2.5, -2.0 } };
            foreach (double[] p in points)
            {
                // Runway 0 has no offset or rotation, so the world point is its own point.
                Assert.Equal(Dnl(run, 0, p[0], p[1]), double.Parse(Grid(run, "RunwayGrids/DNLGrid_Base_Cross_0.csv", p[0], p[1])[2]), 1e-6);
                // For example, world (1, 1.5) is runway 1's point (1, -0.5).
                Assert.Equal(Dnl(run, 1, p[1] - 0.5, 0.5 - p[0]), double.Parse(Grid(run, "RunwayGrids/DNLGrid_Base_Cross_1.csv", p[0], p[1])[2]), 1e-6);
                // Levels add as energies: two runways at 60 dB each give about 63.01 dB at the
                // airport grid.
                double both = 10 * Math.Log10(Math.Pow(10, Dnl(run, 0, p[0], p[1]) / 10) + Math.Pow(10, Dnl(run, 1, p[1] - 0.5, 0.5 - p[0]) / 10));
                Assert.Equal(both, double.Parse(Grid(run, "AptGrids/AptDNLGrid_1_Base_Cross.csv", p[0], p[1])[2]), 1e-6);
            }
        }

        [Fact]
        public void ShareBasedGridsSpreadTheFirstRunwaysOperationsOverTheRunways()
        {
            // Runway 1's utilization share 0.4 scales all of its grid, and so do its power shares, here both 0.3
            ExampleRun utilization = new ExampleRun().Setting(22, 1).Setting(25, 0).Setting(19, 0).Run();
            // Arrival and departure shares of runway 1 are both 0.3, so the power-share run scales
            // runway 1's grid like the utilization run, but by 0.3.
            ExampleRun power = new ExampleRun().Setting(21, 1).Setting(25, 0).Setting(19, 0)
                .Write("IN/RunwayConfigs/Runway_Cross.csv", "Runway,XOffset,YOffset,Rotation,Utilization,ArrivalShare,DepartureShare", "0,0,0,0,0.6,0.7,0.7", "1,0.5,0.5,90,0.4,0.3,0.3")
                .Run();
            foreach (double[] p in new[] { new[] { 0.0, 0.0 }, new[] { 1.0, 1.5 } })
            {
                // The expected value takes runway 0's operations and places them at runway 1's own
                // point: under share-based spreading, the first runway's schedule rows feed every
                // runway.
                Assert.Equal(Dnl(utilization, 0, p[1] - 0.5, 0.5 - p[0], 0.4, 0.4), double.Parse(Grid(utilization, "RunwayGrids/DNLGrid_Base_Cross_1.csv", p[0], p[1])[2]), 1e-6);
                Assert.Equal(Dnl(power, 0, p[1] - 0.5, 0.5 - p[0], 0.3, 0.3), double.Parse(Grid(power, "RunwayGrids/DNLGrid_Base_Cross_1.csv", p[0], p[1])[2]), 1e-6);
            }
        }

        [Fact]
        public void RunwayMethodTwoKeepsEveryAircraftOfARunway()
        {
            // One runway with every schedule row on it: by runway (method 2) gives what the master grid read (method 1) gives
            string[] text = new string[2];
            // Settings row 23 chooses the method; each pass gets a fresh copy with the same
            // one-runway inputs.
            for (int method = 1; method <= 2; method++)
            {
                ExampleRun run = new ExampleRun().Setting(23, method)
                    .Write("IN/RunwayConfigs/Runway_Cross.csv", "Runway,XOffset,YOffset,Rotation,Utilization,ArrivalShare,DepartureShare", "0,0,0,0,1,1,1")
                    .Write("IN/FlightSchedules/FlightSchedule_Base.csv", "Aircraft,Runway,DepDay,DepNight,ArrDay,ArrNight,Stage", "JETA,0,12,1,12,1,1", "PROP,0,10,0,10,0,1", "JETB,0,4,1,4,0,2")
                    .Run();
                Assert.DoesNotContain("failed", run.Printed);
                // The whole file text is compared, so any difference in formatting or rounding
                // also fails.
                text[method - 1] = File.ReadAllText(Path.Combine(run.Dir, "OUT", "AptGrids", "AptDNLGrid_1_Base_Cross.csv"));
            }
            Assert.Equal(text[0], text[1]);
        }

        [Fact]
        public void ContourLinesAreClosedLieOnTheirLevelsAndEncloseTheirAreas()
        {
            // Default settings: the three levels checked below must match ContourLevels.csv in
            // example/.
            ExampleRun run = new ExampleRun().Run();
            Func<double, double, double> dnl = (x, y) => double.Parse(Grid(run, "AptGrids/AptDNLGrid_1_Base_Cross.csv", x, y)[2]);
            double[] levels = { 56, 61, 66 };
            for (int l = 0; l < levels.Length; l++)
            {
                double level = levels[l];
                // Contour file layout: a header row, then a row holding the level and the point
                // count, then one row per point.
                string[][] file = run.Csv("OUT/Contours/Contours_Base_Cross_" + level + ".csv");
                Assert.Equal(level, double.Parse(file[1][0]));
                // Only the first line's points are taken, using the count from the second row.
                double[][] line = file.Skip(2).Take(int.Parse(file[1][1])).Select(r => r.Select(double.Parse).ToArray()).ToArray();
                Assert.Equal(line[0], line[line.Length - 1]);
                // Shoelace formula; the absolute value drops the sign of the orientation. The unit
                // square (0,0),(1,0),(1,1),(0,1),(0,0) gives 1.
                double area = Math.Abs(Enumerable.Range(1, line.Length - 1).Sum(i => line[i - 1][0] * line[i][1] - line[i][0] * line[i - 1][1])) / 2;
                // Areas.csv row 1 is the first case, with one column per level.
                Assert.Equal(area, run.Numbers("Areas.csv", 1)[l], 1e-9);
                foreach (double[] p in line)
                {
                    // A point lies on a grid edge, where the dB value is linear between the nodes (0.5 nmi apart)
                    double x0 = Math.Floor(p[0] * 2) / 2, y0 = Math.Floor(p[1] * 2) / 2;
                    // A point exactly on a vertical grid line is interpolated along Y, otherwise
                    // along X; the factor 2 is 1 over the 0.5 nmi spacing. At (1.2, 1.0): x0 =
                    // 1.0, y0 = 1.0, and t = 0.2 × 2 = 0.4 along X.
                    double value = p[0] == x0 ? dnl(x0, y0) + (p[1] - y0) * 2 * (dnl(x0, y0 + 0.5) - dnl(x0, y0))
                        : dnl(x0, y0) + (p[0] - x0) * 2 * (dnl(x0 + 0.5, y0) - dnl(x0, y0));
                    Assert.Equal(level, value, 1e-6);
                }
            }
        }

        [Fact]
        public void ShapeMetricsAreWrittenForEveryLevelAndAreasFallAsTheLevelRises()
        {
            ExampleRun run = new ExampleRun().Run();
            Assert.DoesNotContain("failed", run.Printed);
            for (int c = 1; c <= 2; c++)
            {
                // Rows 1 and 2 of each output file are the two cases.
                double[] area = run.Numbers("Areas.csv", c);
                Assert.Equal(3, area.Length);
                Falls(area);
                Assert.True(area[2] > 0);
                double[] metrics = run.Numbers("GeoMetrics.csv", c);
                // Ten metrics per level for three levels.
                Assert.Equal(30, metrics.Length);
                Assert.All(metrics, m => Assert.InRange(m, 1e-6, 100));
                for (int l = 0; l < 3; l++)
                {
                    // Girth: the least distance from the airport centroid (0.25, 0.25) to the contour, over the equal-area circle's radius
                    string[][] line = run.Csv("OUT/Contours/Contours_" + (c == 1 ? "Base" : "Growth") + "_Cross_" + (56 + 5 * l) + ".csv").Skip(2).ToArray();
                    double girth = line.Min(r => Math.Sqrt(Math.Pow(double.Parse(r[0]) - 0.25, 2) + Math.Pow(double.Parse(r[1]) - 0.25, 2)));
                    // Metric 4 of each level's block of ten is the girth.
                    Assert.Equal(girth / Math.Sqrt(area[l] / Math.PI), metrics[10 * l + 4], 1e-9);
                }
            }
        }

        [Fact]
        public void RadialPointsGiveADistanceToTheContourForEachLevelAndCase()
        {
            ExampleRun run = new ExampleRun().Run();
            foreach (string level in new[] { "56", "61", "66" })
            {
                // A radial point lies in the box of two neighbouring contour points; the distances are from the airport centroid (0.25, 0.25)
                string[][] line = run.Csv("OUT/Contours/Contours_Growth_Cross_" + level + ".csv").Skip(2).ToArray();
                // Offsets from the centroid, made positive so that the bound below can take a box
                // corner.
                double[] x = line.Select(r => Math.Abs(double.Parse(r[0]) - 0.25)).ToArray(), y = line.Select(r => Math.Abs(double.Parse(r[1]) - 0.25)).ToArray();
                // For each segment, the box corner farthest from the centroid bounds how far any
                // point on that segment can be, so it bounds every radial distance.
                double farthest = Enumerable.Range(1, line.Length - 1).Max(i => Math.Sqrt(Math.Pow(Math.Max(x[i], x[i - 1]), 2) + Math.Pow(Math.Max(y[i], y[i - 1]), 2)));
                // Row 2 holds the second case's distances.
                double[] radial = run.Numbers("RadialPoints/RadialPoints_" + level + ".csv", 2);
                Assert.InRange(radial.Length, 1, 360);
                Assert.All(radial, r => Assert.InRange(r, 0.01, farthest + 1e-9));

                // The header names the degrees of the first case's radials at this level, in order, each between the degrees
                // (from the centroid) of two neighbouring points of that case's contour
                double[] degrees = run.Numbers("RadialPoints/RadialPoints_" + level + ".csv", 0);
                Assert.Equal(run.Numbers("RadialPoints/RadialPoints_" + level + ".csv", 1).Length, degrees.Length);
                // Intersect keeps Range's order, so this holds only if the degrees are distinct
                // whole numbers from 1 to 360 in ascending order.
                Assert.Equal(Enumerable.Range(1, 360).Select(d => (double)d).Intersect(degrees), degrees);
                double[] around = run.Csv("OUT/Contours/Contours_Base_Cross_" + level + ".csv").Skip(2)
                    .Select(r => (Math.Atan2(double.Parse(r[1]) - 0.25, double.Parse(r[0]) - 0.25) * 180 / Math.PI + 360) % 360).ToArray();
                // When two angles are 180 or more apart, the arc between them wraps through 0: 350
                // and 10 enclose 355 and 5.
                Func<double, double, double, bool> between = (a, b, d) => Math.Abs(a - b) < 180 ? Math.Min(a, b) <= d && d <= Math.Max(a, b) : d >= Math.Max(a, b) || d <= Math.Min(a, b);
                // d % 360 turns degree 360 into 0, to match the range of the contour angles.
                Assert.All(degrees, d => Assert.Contains(Enumerable.Range(1, around.Length - 1), i => between(around[i - 1], around[i], d % 360)));
            }
        }

        [Fact]
        public void RadialPointsOfALevelComeFromItsOwnContour()
        {
            // With power shares, level 66 of case 2 has two islands and 66.5 one: the lower level must not change 66.5's points
            ExampleRun both = new ExampleRun().Setting(21, 1).Setting(16, 0).Write("CONFIG/ContourLevels.csv", "Level", "66", "66.5").Run();
            ExampleRun alone = new ExampleRun().Setting(21, 1).Setting(16, 0).Write("CONFIG/ContourLevels.csv", "Level", "66.5").Run();
            // The warning shows that the two-island case is really produced.
            Assert.Contains("multiple contour islands", both.Printed);
            // Row 2 is the second case; its points for 66.5 must not depend on whether 66 was also
            // traced.
            Assert.Equal(alone.Numbers("RadialPoints/RadialPoints_66.5.csv", 2), both.Numbers("RadialPoints/RadialPoints_66.5.csv", 2));
        }

        [Fact]
        public void ContourPlotShowsTheContourLines()
        {
            ExampleRun run = new ExampleRun().Run();
            foreach (string plot in new[] { "Plot_1_Base_Cross.png", "Plot_2_Growth_Cross.png" })
            {
                using (Bitmap image = new Bitmap(Path.Combine(run.Dir, "OUT", "Contours", plot)))
                {
                    // The plot width is fixed at 300 pixels.
                    Assert.Equal(300, image.Width);
                    int drawn = 0;
                    // Counts every pixel that is not pure white.
                    for (int i = 0; i < image.Width; i++)
                        for (int j = 0; j < image.Height; j++)
                            if (image.GetPixel(i, j).ToArgb() != Color.White.ToArgb())
                                drawn++;
                    // At least two drawn pixels per column on average, but drawing at most a
                    // quarter of the image.
                    Assert.InRange(drawn, 2 * image.Width, image.Width * image.Height / 4);
                }
            }
        }

        [Fact]
        public void ClassContributionsAddUpToTheWholeAboveFiftyDecibels()
        {
            ExampleRun run = new ExampleRun().Run();
            string[][] grid = run.Csv("OUT/Contributions/Contributions1_Base_Cross.csv");
            // Class columns follow the X and Y columns.
            Assert.Equal(new[] { "X (nmi)", "Y (nmi)", "Jet", "Prop" }, grid[0]);
            // One contribution row for each airport-grid node at 50 dB or above.
            Assert.Equal(run.Csv("OUT/AptGrids/AptDNLGrid_1_Base_Cross.csv").Skip(1).Count(r => double.Parse(r[2]) >= 50), grid.Length - 1);
            // Class percentages at each node sum to 100, give or take 0.5 for rounding.
            Assert.All(grid.Skip(1), r => Assert.Equal(100, double.Parse(r[2]) + double.Parse(r[3]), 0.5));

            // By EAP class, the averages of each case still add up to 100 percent
            ExampleRun eap = new ExampleRun().Setting(26, 1).Run();
            string[][] averages = eap.Csv("OUT/Contribution_Averages.csv");
            // Settings row 26 groups by EAP class; the averages file lists the classes in this
            // order.
            Assert.Equal(new[] { "Narrowbody", "Turboprop", "Widebody" }, averages.Skip(1).Select(r => r[0]));
            for (int c = 1; c <= 2; c++)
                Assert.Equal(100, averages.Skip(1).Sum(r => double.Parse(r[c])), 0.5);
        }

        [Fact]
        public void LocalPointsAreTheAirportGridValuesAtTheListedRows()
        {
            ExampleRun run = new ExampleRun().Run();
            string[][] grid = run.Csv("OUT/AptGrids/AptDNLGrid_2_Growth_Cross.csv");
            // Each LocalPoints row's first cell is a 0-based data row of the grid; +1 skips the
            // grid's header.
            double[] expected = run.Csv("CONFIG/LocalPoints.csv").Skip(1).Select(r => double.Parse(grid[int.Parse(r[0]) + 1][2])).ToArray();
            // Exact equality: the local values must be the grid cells themselves, not recomputed.
            Assert.Equal(expected, run.Numbers("LocalPointsOUT.csv", 2));
        }

        [Fact]
        public void PopulationInsideTheContoursIsThatOfTheGridPointsAboveEachLevel()
        {
            ExampleRun inside = new ExampleRun().Run();                                 // PopType 3, PopMethod 1: inside the contours
            // Settings rows 31 and 32 are PopType and PopMethod.
            ExampleRun above = new ExampleRun().Setting(31, 1).Setting(32, 0).Run();    // PopType 1, PopMethod 0: grid values at or above
            for (int c = 1; c <= 2; c++)
            {
                // Counting inside the contours must equal counting grid points at or above each
                // level.
                Assert.Equal(above.Numbers("PopulationOUT.csv", c), inside.Numbers("PopulationGridOUT.csv", c));
                // A higher level encloses fewer people.
                Falls(inside.Numbers("PopulationGridOUT.csv", c));
                Falls(inside.Numbers("PopulationCentroidOUT.csv", c));
            }
        }

        [Fact]
        public void PopTypeThreeWritesEachCountToItsOwnFile()
        {
            ExampleRun both = new ExampleRun().Setting(32, 0).Run();
            ExampleRun grid = new ExampleRun().Setting(31, 1).Setting(32, 0).Run();
            ExampleRun centroid = new ExampleRun().Setting(31, 2).Setting(32, 0).Run();
            for (int c = 1; c <= 2; c++)
            {
                // PopType 3 writes both counts, each equal to the single-type run's
                // PopulationOUT.csv.
                Assert.Equal(grid.Numbers("PopulationOUT.csv", c), both.Numbers("PopulationGridOUT.csv", c));
                Assert.Equal(centroid.Numbers("PopulationOUT.csv", c), both.Numbers("PopulationCentroidOUT.csv", c));
            }
        }

        [Fact]
        public void AFailedCaseLeavesTheOtherCaseWritten()
        {
            // The first case names a geometry that has no input file.
            ExampleRun run = new ExampleRun().Write("CONFIG/CaseList.csv", "Case,Schedule,Geometry,Population", "1,Base,Missing,Town", "2,Growth,Cross,Town").Run();
            // The failure message numbers the first case 0.
            Assert.Contains("Case 0 failed", run.Printed);
            // Every output of the second case is still written, with three values for the three
            // levels.
            Assert.Equal(3, run.Numbers("Areas.csv", 2).Length);
            Assert.Equal(30, run.Numbers("GeoMetrics.csv", 2).Length);
            Assert.Equal(3, run.Numbers("PopulationGridOUT.csv", 2).Length);
            Assert.Equal(3, run.Numbers("PopulationCentroidOUT.csv", 2).Length);
            Assert.NotEmpty(run.Numbers("RadialPoints/RadialPoints_56.csv", 2));
        }
    }
}
