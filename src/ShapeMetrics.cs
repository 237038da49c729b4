/*
 * Computes shape indices for the contours of a gridded field. For each contour level it gathers
 * the wContour polylines that carry that level and treats them as islands. It then measures area,
 * extents, path length, convex-hull ratios, slope turns and distance statistics taken about a
 * centroid of the airport geometry. MetricArrange drives every calculation and writes one value
 * per level into the public arrays; area and arc length are stored before the metrics that read
 * area[levelIndex] and arcLength[levelIndex]. Centroid-based metrics call AirportCentroid, which
 * reads the airportGeometry array set by the one-argument constructor. Grid-based indices work on
 * the points LevelPoints returns, which are the grid cells at or above the level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using wContour;

namespace RANGG_V10
{
    /// <summary>
    /// Holds the enable flags and the per-level results. Each call to MetricArrange reallocates
    /// every result array, so a later call replaces earlier results instead of merging with them.
    /// </summary>
    class ShapeMetrics
    {
        /// <summary>
        /// Each result array has one slot per contour level. MetricArrange allocates it and indexes
        /// it by the level's position in contourLevels. Slots of metrics that did not run stay at
        /// 0, or null for radialPoints.
        /// </summary>
        public double[] area;                 // area of contour
        public double[] length;               // length of contour
        public double[] width;                // width of contour
        public double[] arcLength;            // arc length of contour
        public double[] perimeterIndex;       // perimeter index
        public int[] vertices;                // number of vertices
        public double[] dispersionIndex;      // dispersion index
        public double[] girthIndex;           // girth index
        public double[] detourIndex;          // detour index
        /// <summary>
        /// One table per level, with one row per radial that found a crossing: column 0 is the
        /// whole-degree angle and column 1 is the distance from the airport centroid to the contour
        /// along that angle.
        /// </summary>
        public double[][,] radialPoints;      // radial points of contour
        public double[] proximityIndex;       // proximity index
        public double[] spinIndex;            // spin index
        public double[] cohesionIndex;        // cohesion index
        public double[] depthIndex;           // depth index
        /// <summary>
        /// Read only by AirportCentroid. The multi-row branches use column 1 as x and column 2 as
        /// y, and the single-row branch uses columns 0, 1 and 3.
        /// </summary>
        public double[,] airportGeometry;     // runway info

        /// <summary>
        /// A metric runs only when its flag equals exactly 1, so any other value disables it.
        /// </summary>
        private int aFlag;                               // decides whether to calculate area
        private int lFlag;                               // decides whether to calculate length
        private int wFlag;                               // decides whether to calculate width
        private int aLFlag;                              // decides whether to calculate arc length
        private int perimFlag;                           // decides whether to calculate perimeter index
        private int vFlag;                               // decides whether to calculate vertices
        private int disFlag;                             // decides whether to calculate dispersion
        private int gFlag;                               // decides whether to calculate girth
        private int detFlag;                             // decides whether to calculate detour
        private int radFlag;                             // decides whether to calculate radial points
        private int proFlag;                             // decides whether to proximity index
        private int sFlag;                               // decides whether to calculate spin index
        private int cFlag;                               // decides whether to calculate cohesion index
        private int dFlag;                               // decides whether to calculate depth index

        private string caseNfo;

        /// <summary>
        /// Stores the enable flags. This constructor does not set airportGeometry, and caseStrg is
        /// kept in caseNfo and not read anywhere in this class.
        /// </summary>
        public ShapeMetrics(int areaCalcFlag, int lengthCalcFlag, int widthCalcFlag, int arcLengthCalcFlag, int perimIFlag,
                            int vertxFlag, int dispIFlag, int girthIFlag, int detourIFlag, int radialPtsFlag, int proxIFlag, int spinIFlag, int coheIFlag,
                            int depthIFlag, string caseStrg)
        {
            aFlag = areaCalcFlag;
            lFlag = lengthCalcFlag;
            wFlag = widthCalcFlag;
            aLFlag = arcLengthCalcFlag;
            perimFlag = perimIFlag;
            vFlag = vertxFlag;
            disFlag = dispIFlag;
            gFlag = girthIFlag;
            detFlag = detourIFlag;
            radFlag = radialPtsFlag;
            proFlag = proxIFlag;
            sFlag = spinIFlag;
            cFlag = coheIFlag;
            dFlag = depthIFlag;

            caseNfo = caseStrg;

        }

        /// <summary>
        /// Sets only the geometry. Every flag keeps its default 0, so MetricArrange on such an
        /// instance allocates the result arrays and computes no metric.
        /// </summary>
        public ShapeMetrics(double[,] geoINFO)
        {
            airportGeometry = geoINFO;
        }

        /// <summary>
        /// Precondition: contourLevels must have no more entries than noContours, because each
        /// level writes slot locLoop of arrays sized noContours. For each level the islands are
        /// collected first, and then every enabled metric runs against the same island table.
        /// </summary>
        public void MetricArrange(double[,] DNLGrid, List<PolyLine> contourPoints, int noContours, double[] contourLevels)
        {
            area = new double[noContours];
            length = new double[noContours];
            width = new double[noContours];
            arcLength = new double[noContours];
            perimeterIndex = new double[noContours];
            vertices = new int[noContours];
            dispersionIndex = new double[noContours];
            girthIndex = new double[noContours];
            detourIndex = new double[noContours];
            radialPoints = new double[noContours][,];
            proximityIndex = new double[noContours];
            spinIndex = new double[noContours];
            cohesionIndex = new double[noContours];
            depthIndex = new double[noContours];

            for (int locLoop = 0; locLoop < contourLevels.GetLength(0); locLoop++)
            {
                // Each islandNFO row describes one island at this level: column 0 is its 1-based
                // number, column 1 its index in contourPoints, and column 2 its point count. The
                // table has room for 50 islands, so a 51st matching polyline throws
                // IndexOutOfRangeException.
                int isle = 0;
                int[,] islandNFO = new int[50, 3];
                for (int i = 0; i < contourPoints.Count; i++)
                {
                    // A polyline belongs to the level only when its Value equals the level exactly
                    // as a floating-point number.
                    if (contourPoints[i].Value == contourLevels[locLoop])
                    {
                        isle++;
                        islandNFO[isle - 1, 0] = isle;
                        islandNFO[isle - 1, 1] = i;
                        islandNFO[isle - 1, 2] = contourPoints[i].PointList.Count;

                    }
                }
                // This body runs once for each matching polyline. Each metric call already spans
                // all isle islands, so later passes rewrite the same slots with the same values.
                for (int i = 0; i < contourPoints.Count; i++)
                {
                    if (contourPoints[i].Value == contourLevels[locLoop])
                    {
                        // LPoints holds the x,y of every grid row whose value is at or above this
                        // level. It feeds the proximity, spin, cohesion and depth indices.
                        double[,] LPoints = LevelPoints(DNLGrid, contourLevels[locLoop]);
                        // Area is computed whenever any area-based index is enabled. Girth,
                        // detour, proximity, spin, cohesion and depth all build an equal-area
                        // circle from area[locLoop], and would read 0 if this call came after
                        // them.
                        if ((aFlag == 1) | gFlag == 1 | detFlag == 1 | proFlag == 1 | sFlag == 1 | cFlag == 1 | dFlag == 1)
                            area[locLoop] = AreaCalc(contourPoints, isle, islandNFO);
                        if (lFlag == 1)
                            length[locLoop] = ComputeLength(contourPoints, isle, islandNFO);
                        if (wFlag == 1)
                            width[locLoop] = ComputeWidth(contourPoints, isle, islandNFO);
                        if (aLFlag == 1)
                            arcLength[locLoop] = ArcLength(contourPoints, isle, islandNFO);
                        // PerimeterIndex reads arcLength[locLoop], so it relies on the ArcLength
                        // call above when aLFlag is 1. When arc length was not computed,
                        // PerimeterIndex sums the segment lengths itself.
                        if (perimFlag == 1)
                            perimeterIndex[locLoop] = PerimeterIndex(contourPoints, isle, islandNFO, locLoop);
                        if (vFlag == 1)
                            vertices[locLoop] = VertexCounter(contourPoints, isle, islandNFO);
                        if (disFlag == 1)
                            dispersionIndex[locLoop] = CalcDispersion(contourPoints, isle, islandNFO);
                        if (gFlag == 1)
                            girthIndex[locLoop] = CalcGirth(contourPoints, isle, islandNFO, locLoop);
                        // Any exception thrown while computing the detour index is caught and the
                        // slot is set to 0, so one level's failure does not stop the remaining
                        // metrics.
                        if (detFlag == 1)
                        {
                            try
                            {
                                detourIndex[locLoop] = CalcDetour(contourPoints, isle, islandNFO, locLoop);
                            }
                            catch
                            {
                                detourIndex[locLoop] = 0;
                            }
                        }
                        if (proFlag == 1)
                            proximityIndex[locLoop] = CalcProximity(LPoints, contourPoints, isle, islandNFO, locLoop);
                        if (sFlag == 1)
                            spinIndex[locLoop] = CalcSpin(LPoints, contourPoints, isle, islandNFO, locLoop);
                        if (cFlag == 1)
                            cohesionIndex[locLoop] = CalcCohesion(LPoints, contourPoints, isle, islandNFO, locLoop);
                        if (dFlag == 1)
                            depthIndex[locLoop] = CalcDepth(LPoints, contourPoints, isle, islandNFO, locLoop);
                        if (radFlag == 1)
                        {
                            // Radial points are built from a single polyline, so they are computed
                            // only when the level has one island. With several islands a message
                            // is printed and the slot stays null.
                            if (isle < 2)
                                radialPoints[locLoop] = CalcRadialPoints(contourPoints[islandNFO[0, 1]]);
                            else
                                Console.WriteLine("Cannot compute radial points because there are multiple contour islands.");
                        }
                    }
                }
            }
        }
   
        private double[,] LevelPoints(double[,] DNLGrid, double contLevel)   // LevelPoints - slices the DNL grid to return the points that belong to or are in the interior of a particular contour
        {
            // The first pass counts qualifying rows so the result can be sized exactly, and the
            // second pass copies x (column 0) and y (column 1). Example: cell values 60, 70 and 65
            // at level 65 give two rows, from the 70 and 65 cells.
            int numPoints = 0;
            for (int i = 0; i < DNLGrid.GetLength(0); i++)
            {
                if (DNLGrid[i, 2] >= contLevel)
                    numPoints++;
            }

            double[,] levelPoints = new double[numPoints, 2];
            int pointCount = 0;
            for (int i = 0; i < DNLGrid.GetLength(0); i++)
            {
                // Once the count is reached no later row can qualify, so the scan stops early.
                if (pointCount == numPoints)    // have all the points been found?
                    break;

                if (DNLGrid[i, 2] >= contLevel)   // do not recalculate the points that are known to be above the contour from large contour levels
                {
                    levelPoints[pointCount, 0] = DNLGrid[i, 0];
                    levelPoints[pointCount, 1] = DNLGrid[i, 1];
                    pointCount++;
                }
            }
            return levelPoints;
        }

        public double AreaCalc(List<PolyLine> contourXY, int numIsle, int[,] islandNFO)             // AreaCalc - returns the calulated area of a contour
        {
            // For each island the shoelace sum Σ(x_i·y_{i+1} − x_{i+1}·y_i) runs over consecutive
            // pairs with no closing term from the last point back to the first. It therefore
            // equals twice the ring area only when the list ends where it starts. Example:
            // (0,0),(1,0),(1,1),(0,1),(0,0) sums 0+1+1+0 = 2, giving area 1.
            double[] area = new double[numIsle];    // net area of contour
            // cenAndBeg collects the plain average of all the island's points, the first included,
            // and serves as a reference point for the void test. A repeated closing point is
            // counted twice, so for the square above x averages 2/5 = 0.4.
            double[,] cenAndBeg = new double[numIsle, 2];
            for (int islandNum = 0; islandNum < numIsle; islandNum++)
            {
                cenAndBeg[islandNum, 0] = contourXY[islandNFO[islandNum, 1]].PointList[0].X;
                cenAndBeg[islandNum, 1] = contourXY[islandNFO[islandNum, 1]].PointList[0].Y;
                for (int i = 0; i < contourXY[islandNFO[islandNum, 1]].PointList.Count - 1; i++)
                {
                    area[islandNum] = area[islandNum] + (contourXY[islandNFO[islandNum, 1]].PointList[i].X * contourXY[islandNFO[islandNum, 1]].PointList[i + 1].Y - contourXY[islandNFO[islandNum, 1]].PointList[i + 1].X * contourXY[islandNFO[islandNum, 1]].PointList[i].Y);
                    cenAndBeg[islandNum, 0] = cenAndBeg[islandNum, 0] + contourXY[islandNFO[islandNum, 1]].PointList[i + 1].X;
                    cenAndBeg[islandNum, 1] = cenAndBeg[islandNum, 1] + contourXY[islandNFO[islandNum, 1]].PointList[i + 1].Y;
                }
                // The absolute value makes the area independent of the ring's winding direction.
                area[islandNum] = Math.Abs(area[islandNum]) * 0.5;
                cenAndBeg[islandNum, 0] = cenAndBeg[islandNum, 0] / islandNFO[islandNum, 2];
                cenAndBeg[islandNum, 1] = cenAndBeg[islandNum, 1] / islandNFO[islandNum, 2];
            }

            // Determine whether the contour is a void or not
            double[] sign = new double[numIsle];

            // An island counts as a void (sign −1) when some strictly larger island contains its
            // reference point, as tested by pnpoly. An island is never tested against itself,
            // because its area is not smaller than itself. Example: an outer ring of 100 enclosing
            // a ring of 20 gives 100 − 20 = 80.
            for (int islandNum = 0; islandNum < numIsle; islandNum++)
            {
                PointD centroid = new PointD();
                centroid.X = cenAndBeg[islandNum, 0];
                centroid.Y = cenAndBeg[islandNum, 1];
                sign[islandNum] = 1;
                for (int n = 0; n < numIsle; n++)
                {
                    // pnpoly is given the index n of the larger island's row in islandNFO, not the
                    // polyline index.
                    if ((area[islandNum] < area[n]) && (pnpoly(n, contourXY, islandNFO, centroid.X, centroid.Y)))
                    {
                        sign[islandNum] = -1;
                        break;
                    }
                }
            }

            double netArea = 0.0;
            for (int i = 0; i < numIsle; i++)
            {
                netArea += sign[i] * area[i];
            }

            return netArea;
        }

        public double ArcLength(List<PolyLine> contourXY, int numIsle, int[,] islandNFO)        // ArcLength - returns the arc length of the contour
        {
            // Sums the straight segment lengths of every island between consecutive points only.
            // No segment joins the last point back to the first.
            double arcLength = 0.0;
            for (int islandNum = 0; islandNum < numIsle; islandNum++)
            {
                for (int i = 0; i < contourXY[islandNFO[islandNum, 1]].PointList.Count - 1; i++)
                {
                    arcLength += (Math.Sqrt(Math.Pow(contourXY[islandNFO[islandNum, 1]].PointList[i + 1].X - contourXY[islandNFO[islandNum, 1]].PointList[i].X, 2) + Math.Pow(contourXY[islandNFO[islandNum, 1]].PointList[i + 1].Y - contourXY[islandNFO[islandNum, 1]].PointList[i].Y, 2)));
                }
            }
            return arcLength;
        }

        public double PerimeterIndex(List<PolyLine> contourXY, int numIsle, int[,] islandNFO, int levelIndex)  // PerimeterIndex - returns the perimeter index of the contour
        {
            // nPList is filled only when arcLength[levelIndex] is 0, meaning arc length was not
            // computed or came out zero; it then holds each island's own path length. The
            // arcLength array must already exist, which MetricArrange ensures before calling this
            // method.
            double[] nPList = new double[numIsle];
            double[] perimeter = new double[numIsle];
            for (int islandNum = 0; islandNum < numIsle; islandNum++)
            {
                List<DoublePoint> cPoints = new List<DoublePoint>();
                // The hull input skips each island's last point, which in a ring repeats the
                // first.
                for (int i = 0; i < contourXY[islandNFO[islandNum, 1]].PointList.Count - 1; i++)
                {
                    if (arcLength[levelIndex] == 0)
                    {
                        nPList[islandNum] = nPList[islandNum] + ((Math.Sqrt(Math.Pow(contourXY[islandNFO[islandNum, 1]].PointList[i + 1].X - contourXY[islandNFO[islandNum, 1]].PointList[i].X, 2) + Math.Pow(contourXY[islandNFO[islandNum, 1]].PointList[i + 1].Y - contourXY[islandNFO[islandNum, 1]].PointList[i].Y, 2))));
                    }
                    cPoints.Add(new DoublePoint(contourXY[islandNFO[islandNum, 1]].PointList[i].X, contourXY[islandNFO[islandNum, 1]].PointList[i].Y));
                }
                GrahamConvexHull Hull = new GrahamConvexHull();
                List<DoublePoint> HullPoints = Hull.FindHull(cPoints);
                double[,] coord = new double[HullPoints.Count, 2];

                // The hull perimeter adds the edges between consecutive hull points, and the line
                // after the loop adds the closing edge. Example: a unit square's hull gives 4,
                // which against a path length of 4 gives an index of 1. Inward bends lengthen the
                // path but not the hull, so they push the index below 1.
                for (int i = 0; i < HullPoints.Count; i++)
                {
                    coord[i, 0] = HullPoints[i].X;
                    coord[i, 1] = HullPoints[i].Y;

                    if (i > 0)
                        perimeter[islandNum] = perimeter[islandNum] + (Math.Sqrt(Math.Pow(coord[i, 0] - coord[i - 1, 0], 2) + Math.Pow(coord[i, 1] - coord[i - 1, 1], 2)));
                    else
                        perimeter[islandNum] = 0.0;
                }
                perimeter[islandNum] = perimeter[islandNum] + (Math.Sqrt(Math.Pow(coord[0, 0] - coord[coord.GetLength(0) - 1, 0], 2) + Math.Pow(coord[0, 1] - coord[coord.GetLength(0) - 1, 1], 2)));
            }

            double addPList = 0.0;
            double addPerimeter = 0.0;

            // Hull perimeters are summed over islands. A stored arc length already spans all
            // islands, so it is assigned rather than added. Otherwise each island's nPList is
            // added, with NaN turned into 0.
            for (int i = 0; i < nPList.GetLength(0); i++) // add perimeters since multiple islands can be present
            {
                if (arcLength[levelIndex] == 0)
                {
                    if (double.IsNaN(nPList[i]))
                        nPList[i] = 0.0;

                    addPList += nPList[i];
                }
                else
                    addPList = arcLength[levelIndex];
                if (double.IsNaN(perimeter[i]))
                    perimeter[i] = 0.0;

                addPerimeter += perimeter[i];
            }
            // Index = total hull perimeter / total contour length, so a total length of 0 yields
            // NaN or infinity.
            double percIndex = addPerimeter / addPList;

            return percIndex;
        }

        public int VertexCounter(List<PolyLine> contourXY, int numIsle, int[,] islandNFO)       // returns the number of vertices for a contour
        {
            // Counts a vertex wherever the segment slope changes sign between consecutive segments
            // of an island. Example: (0,0),(1,1),(2,0) has slopes 1 and −1, giving one vertex. A
            // vertical segment divides by zero and yields ±infinity, which still carries a sign; a
            // repeated point gives NaN, which passes neither sign test.
            double slopeCur = 0.0;
            int vertices = 0;
            double slopeBef = 0.0;
            for (int islandNum = 0; islandNum < numIsle; islandNum++)
            {
                for (int i = 0; i < contourXY[islandNFO[islandNum, 1]].PointList.Count - 1; i++)
                {
                    slopeCur = (contourXY[islandNFO[islandNum, 1]].PointList[i + 1].Y - contourXY[islandNFO[islandNum, 1]].PointList[i].Y) / (contourXY[islandNFO[islandNum, 1]].PointList[i + 1].X - contourXY[islandNFO[islandNum, 1]].PointList[i].X);

                    // The first segment of each island has no predecessor in that island, so the
                    // slope left over from the previous island is never compared with it.
                    if (i > 0)
                    {
                        if (slopeBef > 0 & slopeCur < 0)
                        {
                            vertices++;
                            slopeBef = slopeCur;
                        }
                        else if (slopeBef < 0 & slopeCur > 0)
                        {
                            vertices++;
                            slopeBef = slopeCur;
                        }
                        else
                            slopeBef = slopeCur;
                    }
                    if (slopeCur != 0.0)
                        slopeBef = slopeCur;
                }
            }
            return vertices;
        }

        public double CalcDispersion(List<PolyLine> contourXY, int numIsle, int[,] islandNFO)        // CalcDispersion - returns the dispersion index of a contour
        {
            // The first pass finds the mean Euclidean distance from every contour point of all
            // islands to the airport centroid. The second pass finds the mean absolute deviation
            // of those distances from that mean. The index is (mean − deviation)/mean. Example:
            // distances 9 and 11 give a mean of 10, a deviation of 1 and an index of 0.9; points
            // all at the same distance give 1.
            double disper = 0;
            double averDisper = 0;
            int numPoints = 0;
            double[,] geoCoord = AirportCentroid();
            for (int islandNum = 0; islandNum < numIsle; islandNum++)
            {
                // numPoints comes from the island table's point counts, which match the lengths of
                // the lists walked below.
                numPoints += islandNFO[islandNum, 2];
                for (int i = 0; i < contourXY[islandNFO[islandNum, 1]].PointList.Count; i++)
                {
                    disper += Math.Pow((Math.Pow((contourXY[islandNFO[islandNum, 1]].PointList[i].X - geoCoord[0, 0]), 2) + Math.Pow((contourXY[islandNFO[islandNum, 1]].PointList[i].Y - geoCoord[0, 1]), 2)), 0.5);
                }
            }
            disper = disper / numPoints;
            for (int islandNum = 0; islandNum < numIsle; islandNum++)
            {
                for (int i = 0; i < contourXY[islandNFO[islandNum, 1]].PointList.Count; i++)
                {
                    averDisper += Math.Abs(Math.Pow((Math.Pow((contourXY[islandNFO[islandNum, 1]].PointList[i].X - geoCoord[0, 0]), 2) + Math.Pow((contourXY[islandNFO[islandNum, 1]].PointList[i].Y - geoCoord[0, 1]), 2)), 0.5) - disper);
                }
            }
            averDisper = averDisper / numPoints;
            double CDispIndex = (disper - averDisper) / disper;

            return CDispIndex;
        }

        /// <summary>
        /// Girth = smallest distance from any contour point to the airport centroid, divided by the
        /// radius √(area/π) of a circle with the contour's net area. Example: area 314.16 gives
        /// radius 10, so a nearest point 8 away gives 0.8. It reads area[levelIndex], so AreaCalc
        /// must have run for this level.
        /// </summary>
        public double CalcGirth(List<PolyLine> contourXY, int numIsle, int[,] islandNFO, int levelIndex)       // CalcGirth - returns the girth index of a contour
        {
            int numPoints = 0;
            double distance = 0;
            double minimum = 0;
            double[,] geoCoord = AirportCentroid();
            for (int islandNum = 0; islandNum < numIsle; islandNum++)
            {
                numPoints += islandNFO[islandNum, 2];
            }
            double[,] pPoints = new double[numPoints, 2];
            List<DoublePoint> cPoints = new List<DoublePoint>();

            for (int islandNum = 0; islandNum < numIsle; islandNum++)
            {
                for (int i = 0; i < contourXY[islandNFO[islandNum, 1]].PointList.Count; i++)
                {
                    cPoints.Add(new DoublePoint(contourXY[islandNFO[islandNum, 1]].PointList[i].X, contourXY[islandNFO[islandNum, 1]].PointList[i].Y));
                }
            }

            // pPoints has exactly cPoints.Count rows, because both are sized from the same island
            // point counts.
            for (int i = 0; i < cPoints.Count; i++)
            {
                pPoints[i, 0] = cPoints[i].X;
                pPoints[i, 1] = cPoints[i].Y;
            }

            for (int i = 0; i < pPoints.GetLength(0); i++)
            {
                distance = Math.Sqrt((Math.Pow(pPoints[i, 0] - geoCoord[0, 0], 2) + Math.Pow(pPoints[i, 1] - geoCoord[0, 1], 2)));
                if (i == 0)
                    minimum = distance;
                else if (distance < minimum)
                    minimum = distance;
            }

            double gArea = area[levelIndex];

            // idealCircleCirc holds the equal-area radius here, not a circumference.
            double idealCircleCirc = Math.Pow((gArea / (Math.PI)), 0.5);
            double gIndex = (minimum) / idealCircleCirc;

            return gIndex;
        }

        /// <summary>
        /// Detour = circumference 2π√(area/π) of the equal-area circle, divided by the perimeter of
        /// the convex hull of all islands' points taken together. Example: a unit square has area
        /// 1, giving a circumference of about 3.545 against a hull perimeter of 4, for an index of
        /// about 0.886.
        /// </summary>
        public double CalcDetour(List<PolyLine> contourXY, int numIsle, int[,] islandNFO, int levelIndex)     // CalcDetour - returns the detour index of a contour
        {
            List<DoublePoint> cPoints = new List<DoublePoint>();
            for (int islandNum = 0; islandNum < numIsle; islandNum++)
            {
                for (int i = 0; i < contourXY[islandNFO[islandNum, 1]].PointList.Count; i++)
                {
                    cPoints.Add(new DoublePoint(contourXY[islandNFO[islandNum, 1]].PointList[i].X, contourXY[islandNFO[islandNum, 1]].PointList[i].Y));
                }
            }

            GrahamConvexHull Hull = new GrahamConvexHull();
            List<DoublePoint> HullPoints = Hull.FindHull(cPoints);

            double[,] coord = new double[HullPoints.Count, 2];
            double perimeter = 0;

            for (int i = 0; i < HullPoints.Count; i++)
            {
                coord[i, 0] = HullPoints[i].X;
                coord[i, 1] = HullPoints[i].Y;

                if (i > 0)
                    perimeter += Math.Sqrt(Math.Pow((coord[i, 0] - coord[i - 1, 0]), 2) + Math.Pow((coord[i, 1] - coord[i - 1, 1]), 2));

            }
            // The closing edge from the last hull point back to the first completes the loop.
            perimeter += Math.Sqrt(Math.Pow((coord[0, 0] - coord[coord.GetLength(0) - 1, 0]), 2) + Math.Pow((coord[0, 1] - coord[coord.GetLength(0) - 1, 1]), 2));

            double dArea = area[levelIndex];

            double idealCircleCirc = Math.PI * 2 * Math.Pow((dArea / (Math.PI)), 0.5);
            double dIndex = idealCircleCirc / perimeter;

            return dIndex;
        }

        public double[,] CalcRadialPoints(PolyLine contourXY)        // CalcRadialPoints - returns all points that are incremented 1 degree from the airport origin
        {

            double[,] allxypoints = new double[contourXY.PointList.Count, 3];         // stores all x and y locations along with the angle they are at relative to the centroid (column 2)
            int inc = 1;            // the incremental angle in degrees being studied in this analysis
            // geoCoord is the airport centroid, and every angle and returned distance below is
            // measured from it.
            double[,] geoCoord = AirportCentroid();
            // this part of the code computes the angle between the radial direction of interest and the x-axis and determines which points lie on either side of the radial

            for (int i = 0; i < contourXY.PointList.Count; i++)
            {
                allxypoints[i, 0] = contourXY.PointList[i].X;
                allxypoints[i, 1] = contourXY.PointList[i].Y;
                // Atan2 returns an angle in degrees in (−180, 180], and points below the centroid
                // get 360 added, so all angles fall in [0, 360). Example: a point directly below
                // the centroid gives −90 + 360 = 270.
                allxypoints[i, 2] = Math.Atan2(contourXY.PointList[i].Y - geoCoord[0, 1], contourXY.PointList[i].X - geoCoord[0, 0]) * (180 / Math.PI);
                if (allxypoints[i, 1] - geoCoord[0, 1] < 0)
                    allxypoints[i, 2] = Math.Atan2(contourXY.PointList[i].Y - geoCoord[0, 1], contourXY.PointList[i].X - geoCoord[0, 0]) * (180 / Math.PI) + 360;
                else
                    allxypoints[i, 2] = Math.Atan2(contourXY.PointList[i].Y - geoCoord[0, 1], contourXY.PointList[i].X - geoCoord[0, 0]) * (180 / Math.PI);
            }

            // this section locates the points on either side of the line at that angle
            int[,] radialPoints = new int[360 / inc, 6];
            int radTotal = 0;
            // For each whole-degree radial from 1 to 360, the first pair of consecutive points
            // whose angles bracket it, or a point lying exactly on it, is stored as indices in
            // columns 0 and 1. radCount blocks later pairs for that radial, and radTotal counts
            // the radials that found a pair.
            for (int i = 1; i < 360 / inc + 1; i++)
            {
                int radCount = 1;
                double radial = inc * Convert.ToDouble(i);
                if (i != 360 / inc)
                {
                    for (int j = 0; j < allxypoints.Length / 3 - 1; j++)
                    {
                        // The 300-degree limit on the angle difference stops a pair that jumps
                        // across the 0/360 seam from counting as bracketing a small radial.
                        // Example: angles 44 then 46 bracket radial 45.
                        if ((allxypoints[j, 2] < radial & allxypoints[j + 1, 2] > radial & Math.Abs(allxypoints[j + 1, 2] - allxypoints[j, 2]) < 300) | allxypoints[j, 2] == radial)
                        {
                            if (radCount < 2)
                            {
                                radialPoints[i - 1, 0] = j;
                                radialPoints[i - 1, 1] = j + 1;
                                radCount = 2;
                                radTotal++;
                            }
                        }
                        else if (allxypoints[j, 2] > radial & allxypoints[j + 1, 2] < radial & Math.Abs(allxypoints[j + 1, 2] - allxypoints[j, 2]) < 30 & allxypoints[j + 1, 2] != 0 | allxypoints[j, 2] == radial && radCount < 2)
                        {
                            radialPoints[i - 1, 0] = j;
                            radialPoints[i - 1, 1] = j + 1;
                            radCount = 2;
                            radTotal++;
                        }
                    }
                }
                else
                {
                    // Radial 360 is handled on its own. It matches a pair that steps from above
                    // 350 to below 1 degree across the seam, or a point at exactly 360 or 0.
                    for (int j = 0; j < allxypoints.GetLength(0) - 1; j++)
                    {
                        if ((allxypoints[j, 2] < radial & allxypoints[j, 2] > 350 & allxypoints[j + 1, 2] < 1 & allxypoints[j + 1, 2] != 0) | allxypoints[j, 2] == radial | allxypoints[j, 2] == radial - 360)
                        {
                            if (radCount < 2)
                            {
                                radialPoints[i - 1, 0] = j;
                                radialPoints[i - 1, 1] = j + 1;
                                radCount = 2;
                                radTotal++;
                            }
                        }
                        else if (j != 0 && allxypoints[j, 2] < radial & allxypoints[j, 2] > 350 & allxypoints[j - 1, 2] < 1 && radCount < 2)
                        {
                            radialPoints[i - 1, 0] = j;
                            radialPoints[i - 1, 1] = j - 1;
                            radCount = 2;
                            radTotal++;
                        }
                    }
                }
            }

            // section determines the radial points for the pointa above and below, at each radial line
            double[,] finalrPoints = new double[radTotal, 3];
            // finalrPoints rows hold the radial angle and the interpolated x,y of the crossing. A
            // radial whose stored indices are both 0 found no pair and is skipped by advancing
            // radNum to the next radial that did.
            int radNum = 0;
            for (int i = 0; i < radTotal; i++)
            {
                while ((radialPoints[radNum, 0] == 0) & (radialPoints[radNum, 1] == 0))   // skip the radials with no crossing
                    radNum++;
                double maxRadial = 0.0;
                double minRadial = 0.0;
                double maxX = 0.0;
                double minX = 0.0;
                double maxY = 0.0;
                double minY = 0.0;

                if ((radialPoints[radNum, 0] != 0) & (radialPoints[radNum, 1] != 0))
                {
                    finalrPoints[i, 0] = Convert.ToDouble(radNum + 1) * inc;
                    // The angles, x values and y values of the two bracketing points are each
                    // sorted into min and max separately before interpolation.
                    if (allxypoints[radialPoints[radNum, 1], 2] > allxypoints[radialPoints[radNum, 0], 2])
                    {
                        maxRadial = allxypoints[radialPoints[radNum, 1], 2];
                        minRadial = allxypoints[radialPoints[radNum, 0], 2];
                    }
                    else
                    {
                        maxRadial = allxypoints[radialPoints[radNum, 0], 2];
                        minRadial = allxypoints[radialPoints[radNum, 1], 2];
                    }
                    if (allxypoints[radialPoints[radNum, 1], 0] > allxypoints[radialPoints[radNum, 0], 0])
                    {
                        maxX = allxypoints[radialPoints[radNum, 1], 0];
                        minX = allxypoints[radialPoints[radNum, 0], 0];
                    }
                    else
                    {
                        maxX = allxypoints[radialPoints[radNum, 0], 0];
                        minX = allxypoints[radialPoints[radNum, 1], 0];
                    }
                    if (allxypoints[radialPoints[radNum, 1], 1] > allxypoints[radialPoints[radNum, 0], 1])
                    {
                        maxY = allxypoints[radialPoints[radNum, 1], 1];
                        minY = allxypoints[radialPoints[radNum, 0], 1];
                    }
                    else
                    {
                        maxY = allxypoints[radialPoints[radNum, 0], 1];
                        minY = allxypoints[radialPoints[radNum, 1], 1];
                    }

                    // When both angles are equal the divisor would be zero, so 1 is used instead.
                    // When the radial equals one endpoint's angle, or that angle plus 360, the
                    // stored max or min coordinates are taken directly. Otherwise x and y are
                    // interpolated linearly by the angle fraction. Example: angles 44 and 46 with
                    // radial 45 give a fraction of 0.5, the midpoint of minX..maxX and minY..maxY.
                    if (maxRadial == minRadial)
                    {
                        finalrPoints[i, 1] = ((Convert.ToDouble((radNum + 1) * inc) - minRadial) / (1)) * (maxX - minX) + minX;
                        finalrPoints[i, 2] = ((Convert.ToDouble((radNum + 1) * inc) - minRadial) / (1)) * (maxY - minY) + minY;
                    }
                    else if (maxRadial == Convert.ToDouble(radNum + 1) * inc | maxRadial == Convert.ToDouble(radNum + 1) * inc - 360)
                    {
                        finalrPoints[i, 1] = maxX;
                        finalrPoints[i, 2] = maxY;
                    }
                    else if (minRadial == Convert.ToDouble(radNum + 1) * inc | minRadial == Convert.ToDouble(radNum + 1) * inc - 360)
                    {
                        finalrPoints[i, 1] = minX;
                        finalrPoints[i, 2] = minY;
                    }
                    else
                    {
                        finalrPoints[i, 1] = ((Convert.ToDouble((radNum + 1) * inc) - minRadial) / (maxRadial - minRadial)) * (maxX - minX) + minX;
                        finalrPoints[i, 2] = ((Convert.ToDouble((radNum + 1) * inc) - minRadial) / (maxRadial - minRadial)) * (maxY - minY) + minY;
                    }
                }
                else if ((radialPoints[radNum, 0] == 0) | (radialPoints[radNum, 1] == 0))
                {
                    finalrPoints[i, 0] = Convert.ToDouble(radNum + 1) * inc;
                    if (allxypoints[radialPoints[radNum, 1], 2] > allxypoints[radialPoints[radNum, 0], 2])
                    {
                        maxRadial = allxypoints[radialPoints[radNum, 1], 2];
                        minRadial = allxypoints[radialPoints[radNum, 0], 2];
                    }
                    else
                    {
                        maxRadial = allxypoints[radialPoints[radNum, 0], 2];
                        minRadial = allxypoints[radialPoints[radNum, 1], 2];
                    }
                    if (allxypoints[radialPoints[radNum, 1], 0] > allxypoints[radialPoints[radNum, 0], 0])
                    {
                        maxX = allxypoints[radialPoints[radNum, 1], 0];
                        minX = allxypoints[radialPoints[radNum, 0], 0];
                    }
                    else
                    {
                        maxX = allxypoints[radialPoints[radNum, 0], 0];
                        minX = allxypoints[radialPoints[radNum, 1], 0];
                    }
                    if (allxypoints[radialPoints[radNum, 1], 1] > allxypoints[radialPoints[radNum, 0], 1])
                    {
                        maxY = allxypoints[radialPoints[radNum, 1], 1];
                        minY = allxypoints[radialPoints[radNum, 0], 1];
                    }
                    else
                    {
                        maxY = allxypoints[radialPoints[radNum, 0], 1];
                        minY = allxypoints[radialPoints[radNum, 1], 1];
                    }

                    if (maxRadial == minRadial)
                    {
                        finalrPoints[i, 1] = ((Convert.ToDouble((radNum + 1) * inc) - minRadial) / (1)) * (maxX - minX) + minX;
                        finalrPoints[i, 2] = ((Convert.ToDouble((radNum + 1) * inc) - minRadial) / (1)) * (maxY - minY) + minY;
                    }
                    else if (maxRadial == Convert.ToDouble(radNum + 1) * inc | maxRadial == Convert.ToDouble(radNum + 1) * inc - 360)
                    {
                        finalrPoints[i, 1] = maxX;
                        finalrPoints[i, 2] = maxY;
                    }
                    else if (minRadial == Convert.ToDouble(radNum + 1) * inc | minRadial == Convert.ToDouble(radNum + 1) * inc - 360)
                    {
                        finalrPoints[i, 1] = minX;
                        finalrPoints[i, 2] = minY;
                    }
                    else
                    {
                        finalrPoints[i, 1] = ((Convert.ToDouble((radNum + 1) * inc) - minRadial) / (maxRadial - minRadial)) * (maxX - minX) + minX;
                        finalrPoints[i, 2] = ((Convert.ToDouble((radNum + 1) * inc) - minRadial) / (maxRadial - minRadial)) * (maxY - minY) + minY;
                    }
                }
                radNum++;
            }
            // One output row per found radial: column 0 is the angle in degrees and column 1 is
            // the distance from the airport centroid to the interpolated crossing.
            double[,] finalrPoints2 = new double[radTotal, 2];
            for (int i = 0; i < radTotal; i++)
            {
                finalrPoints2[i, 0] = finalrPoints[i, 0];
                finalrPoints2[i, 1] = Math.Sqrt(Math.Pow((finalrPoints[i, 1] - geoCoord[0, 0]), 2) + Math.Pow((finalrPoints[i, 2] - geoCoord[0, 1]), 2));      // this actively converts (x,y) coords to convex hull length in radial direction
            }
            return finalrPoints2;
        }

        public double[,] AirportCentroid()      // AirportCentroid - returns the geometric centroid of the airport geometry
        {
            // The centroid is returned as a 1×2 array, so callers read x as [0,0] and y as [0,1].
            double[,] caseAIPCoord = new double[1, 2];
            int bottomMostPoint = 0;
            if (airportGeometry.GetLength(0) > 1)
            {
                // With two or three rows the result is row 0's point plus half of row 1's columns
                // 1 and 2. With exactly four rows that all have y 0, row 0 plus half of row 3 is
                // used instead.
                if (airportGeometry.GetLength(0) < 4)
                {
                    caseAIPCoord[0, 0] = airportGeometry[0, 1] + (airportGeometry[1, 1] / 2);
                    caseAIPCoord[0, 1] = airportGeometry[0, 2] + (airportGeometry[1, 2] / 2);
                }
                else if (airportGeometry.GetLength(0) == 4 && airportGeometry[0, 2] == 0 && airportGeometry[1, 2] == 0 && airportGeometry[2, 2] == 0 && airportGeometry[3, 2] == 0)
                {
                    caseAIPCoord[0, 0] = airportGeometry[0, 1] + (airportGeometry[3, 1] / 2);
                    caseAIPCoord[0, 1] = airportGeometry[0, 2] + (airportGeometry[3, 2] / 2);
                }
                else
                {
                    // First locate the bottom-most point in the coordinates.
                    for (int i = 0; i < airportGeometry.GetLength(0) - 1; i++)
                    {
                        // The bottom-most row, with the smallest column 2, anchors the angular
                        // sort. Among ties, the next loop moves to a row with equal y and an x
                        // that is not greater.
                        if (airportGeometry[i + 1, 2] < airportGeometry[bottomMostPoint, 2])
                            bottomMostPoint = i + 1;
                    }
                    for (int i = 0; i < airportGeometry.GetLength(0); i++)
                    {
                        if (i == bottomMostPoint)
                            i++;
                        else if (airportGeometry[bottomMostPoint, 2] == airportGeometry[i, 2] && !(airportGeometry[bottomMostPoint, 1] < airportGeometry[i, 1]))
                            bottomMostPoint = i;
                    }

                    // Now compute the angle between each point and the bottom-most point.
                    double[] angleSet = new double[airportGeometry.GetLength(0)];
                    double[] pointIndex = new double[airportGeometry.GetLength(0)];
                    // Each other point gets the angle 90 + asin(dx/distance), where dx = bottom x
                    // − point x. This lies in [0, 180] and grows as points move from right of the
                    // bottom point to its left, which is counter-clockwise. The bottom point gets
                    // −1, so Array.Sort places it first and reorders pointIndex to match.
                    for (int i = 0; i < airportGeometry.GetLength(0); i++)
                    {
                        if (i == bottomMostPoint)
                        {
                            angleSet[i] = -1;
                            pointIndex[i] = bottomMostPoint;
                        }
                        else
                        {
                            angleSet[i] = (180 / Math.PI) * Math.Asin((airportGeometry[bottomMostPoint, 1] - airportGeometry[i, 1]) / Math.Pow((Math.Pow((airportGeometry[bottomMostPoint, 1] - airportGeometry[i, 1]), 2) + Math.Pow((airportGeometry[bottomMostPoint, 2] - airportGeometry[i, 2]), 2)), 0.5)) + 90;
                            pointIndex[i] = i;
                        }
                    }

                    // Sort the angles so that the points are next to each other in relation to one another. This is how we will create the polygon.
                    Array.Sort(angleSet, pointIndex, 0, pointIndex.GetLength(0));

                    angleSet[0] = 0;

                    // For a polygon, the nominal area is computed with all the points in a counter-clockwise direction in order to get a POSITIVE value.
                    // These equations allow us to convert the area to a negative number (there is a negative outside of the summation) so that this same
                    // positive value can be used for our purposes. Picture the airport to calculate the variables below.
                    double area = 0;
                    // Uses the polygon centroid formulas over the sorted ring, closing edge
                    // included: cross_i = x_i·y_{i+1} − x_{i+1}·y_i, A = Σcross/2, Cx =
                    // Σ(x_i+x_{i+1})·cross_i/(6A), and Cy likewise. Dividing by the same signed A
                    // makes the result independent of winding. Example: (0,0),(2,0),(2,2),(0,2)
                    // gives Σcross 8, A 4 and an x sum of 24, so Cx = 24/24 = 1.
                    double totalX = 0;
                    double totalY = 0;
                    for (int i = 0; i < airportGeometry.GetLength(0); i++)
                    {
                        if (i < airportGeometry.GetLength(0) - 1)
                        {
                            // pointIndex holds row numbers as doubles that are converted with
                            // Convert.ToInt16, which throws OverflowException above 32767 rows.
                            totalX += (airportGeometry[Convert.ToInt16(pointIndex[i]), 1] + airportGeometry[Convert.ToInt16(pointIndex[i + 1]), 1]) * (airportGeometry[Convert.ToInt16(pointIndex[i]), 1] * airportGeometry[Convert.ToInt16(pointIndex[i + 1]), 2] - airportGeometry[Convert.ToInt16(pointIndex[i + 1]), 1] * airportGeometry[Convert.ToInt16(pointIndex[i]), 2]);
                            totalY += (airportGeometry[Convert.ToInt16(pointIndex[i]), 2] + airportGeometry[Convert.ToInt16(pointIndex[i + 1]), 2]) * (airportGeometry[Convert.ToInt16(pointIndex[i]), 1] * airportGeometry[Convert.ToInt16(pointIndex[i + 1]), 2] - airportGeometry[Convert.ToInt16(pointIndex[i + 1]), 1] * airportGeometry[Convert.ToInt16(pointIndex[i]), 2]);
                            area += (airportGeometry[Convert.ToInt16(pointIndex[i]), 1] * airportGeometry[Convert.ToInt16(pointIndex[i + 1]), 2] - airportGeometry[Convert.ToInt16(pointIndex[i + 1]), 1] * airportGeometry[Convert.ToInt16(pointIndex[i]), 2]);
                        }
                        else
                        {
                            totalX += (airportGeometry[Convert.ToInt16(pointIndex[i]), 1] + airportGeometry[Convert.ToInt16(pointIndex[0]), 1]) * (airportGeometry[Convert.ToInt16(pointIndex[i]), 1] * airportGeometry[Convert.ToInt16(pointIndex[0]), 2] - airportGeometry[Convert.ToInt16(pointIndex[0]), 1] * airportGeometry[Convert.ToInt16(pointIndex[i]), 2]);
                            totalY += (airportGeometry[Convert.ToInt16(pointIndex[i]), 2] + airportGeometry[Convert.ToInt16(pointIndex[0]), 2]) * (airportGeometry[Convert.ToInt16(pointIndex[i]), 1] * airportGeometry[Convert.ToInt16(pointIndex[0]), 2] - airportGeometry[Convert.ToInt16(pointIndex[0]), 1] * airportGeometry[Convert.ToInt16(pointIndex[i]), 2]);
                            area += (airportGeometry[Convert.ToInt16(pointIndex[i]), 1] * airportGeometry[Convert.ToInt16(pointIndex[0]), 2] - airportGeometry[Convert.ToInt16(pointIndex[0]), 1] * airportGeometry[Convert.ToInt16(pointIndex[i]), 2]);
                        }
                    }
                    area = 0.5 * area;

                    // Having calculated the area of the resultant shape, we can compute the location of the centroid.
                    totalX = totalX / (6 * area);
                    totalY = totalY / (6 * area);

                    caseAIPCoord[0, 0] = totalX;
                    caseAIPCoord[0, 1] = totalY;
                }
            }
            else
            {
                // A single row yields its columns 0 and 1 shifted one unit along the angle in
                // column 3, which Cos and Sin take in radians.
                caseAIPCoord[0, 0] = airportGeometry[0, 0] + Math.Cos(airportGeometry[0, 3]);
                caseAIPCoord[0, 1] = airportGeometry[0, 1] + Math.Sin(airportGeometry[0, 3]);
            }
            return caseAIPCoord;
        }

        public double CalcProximity(double[,] gridXY, List<PolyLine> contourXY, int numIsle, int[,] islandNFO, int levelIndex)       // CalcProximity - returns the proximity index of a contour
        {
            // Computes the mean distance from the airport centroid over the grid points at or
            // above the level, then the index (2r/3)/mean, where r is the equal-area radius.
            // Example: area 314.16 gives r 10 and 2r/3 ≈ 6.667, so a mean of 8 gives about 0.833.
            // An empty grid slice makes the mean 0/0, so the result is NaN.
            double proxIndex = 0.0;
            int nPoints = gridXY.GetLength(0);
            double[,] geoCoord = AirportCentroid();
            for (int i = 0; i < gridXY.GetLength(0); i++)
            {
                proxIndex = proxIndex + Math.Pow((Math.Pow((gridXY[i, 0] - geoCoord[0, 0]), 2) + Math.Pow((gridXY[i, 1] - geoCoord[0, 1]), 2)), 0.5);
            }

            proxIndex = proxIndex / nPoints;

            double idealCircleCirc = Math.Sqrt(area[levelIndex] / Math.PI) * 2 / 3;         // 2r/3
            proxIndex = idealCircleCirc / proxIndex;
            return proxIndex;
        }

        public double CalcSpin(double[,] gridXY, List<PolyLine> contourXY, int numIsle, int[,] islandNFO, int levelIndex)      // CalcSpin - returns the spin index of a contour
        {
            // Computes the mean squared distance from the airport centroid over the grid points at
            // or above the level; the index is (r²/2)/mean, with r² = area/π. Example: area 314.16
            // gives r² 100 and 50, so a mean square of 80 gives 0.625.
            double spinIndex = 0.0;
            int nPoints = gridXY.GetLength(0);
            double[,] geoCoord = AirportCentroid();
            for (int i = 0; i < gridXY.GetLength(0); i++)
            {
                spinIndex = spinIndex + Math.Pow((gridXY[i, 0] - geoCoord[0, 0]), 2) + Math.Pow((gridXY[i, 1] - geoCoord[0, 1]), 2);
            }
            spinIndex = spinIndex / nPoints;
            double idealCircleCirc = Math.Pow(Math.Sqrt(area[levelIndex] / Math.PI), 2) * 0.5;        // r^2/2
            spinIndex = idealCircleCirc / spinIndex;
            return spinIndex;
        }

        public double CalcCohesion(double[,] gridXY, List<PolyLine> contourXY, int numIsle, int[,] islandNFO, int levelIndex)     // CalcCohesion - returns the cohesion index of a contour
        {
            // Averages the distance over all n(n−1)/2 unordered pairs of grid points, so the cost
            // grows with the square of the point count. The index is 0.9054·r divided by that mean
            // pair distance, with r the equal-area radius. With fewer than two points no pair is
            // counted and the mean is 0/0, giving NaN.
            double cohesionIndex = 0.0;
            int nPoints = 0;
            for (int j = 0; j < gridXY.GetLength(0) - 1; j++)
            {
                for (int i = j + 1; i < gridXY.GetLength(0); i++)
                {
                    cohesionIndex = cohesionIndex + Math.Pow((Math.Pow((gridXY[i, 0] - gridXY[j, 0]), 2) + Math.Pow((gridXY[i, 1] - gridXY[j, 1]), 2)), 0.5);
                    nPoints++;
                }
            }

            cohesionIndex = cohesionIndex / nPoints;
            double gArea = area[levelIndex];


            double circleRadius = Math.Sqrt(gArea / Math.PI);
            cohesionIndex = (0.9054 * circleRadius) / cohesionIndex;
            return cohesionIndex;
        }

        public double CalcDepth(double[,] gridXY, List<PolyLine> contourXY, int numIsle, int[,] islandNFO, int levelIndex)          // CalcDepth - returns the depth index of a contour
        {
            // For each grid point at or above the level, finds the Euclidean distance to the
            // nearest vertex of any island. The average of these nearest distances is then divided
            // by r/3, with r the equal-area radius. Cost is grid points times vertices. Example: r
            // 9 and an average of 2 give 2/3 ≈ 0.667.
            int numPoints = 0;
            for (int islandNum = 0; islandNum < numIsle; islandNum++)
            {
                numPoints += islandNFO[islandNum, 2];
            }
            double[,] pPoints = new double[numPoints, 2];
            List<DoublePoint> cPoints = new List<DoublePoint>();

            for (int islandNum = 0; islandNum < numIsle; islandNum++)
            {
                for (int i = 0; i < contourXY[islandNFO[islandNum, 1]].PointList.Count; i++)
                {
                    cPoints.Add(new DoublePoint(contourXY[islandNFO[islandNum, 1]].PointList[i].X, contourXY[islandNFO[islandNum, 1]].PointList[i].Y));
                }
            }

            for (int i = 0; i < cPoints.Count; i++)
            {
                pPoints[i, 0] = cPoints[i].X;
                pPoints[i, 1] = cPoints[i].Y;
            }
            // A grid point that sits exactly on a contour vertex contributes 0 to the average.
            double[] minimum = new double[gridXY.GetLength(0)];
            double distance = 0;
            double total = 0;
            double depthIndex = 0.0;

            // L1 N-Metric finds all distances
            for (int i = 0; i < gridXY.GetLength(0); i++)
            {
                for (int j = 0; j < pPoints.GetLength(0); j++)
                {
                    distance = Math.Sqrt((Math.Pow(gridXY[i, 0] - pPoints[j, 0], 2) + Math.Pow(gridXY[i, 1] - pPoints[j, 1], 2)));
                    if (j == 0)
                        minimum[i] = distance;
                    else if (distance < minimum[i])
                        minimum[i] = distance;
                }
            }

            // here we calculate the actual depth index
            for (int i = 0; i < minimum.GetLength(0); i++)
            {
                total += minimum[i];
            }
            double averageDepth = total / minimum.GetLength(0);

            double gArea = area[levelIndex];
            double radius = Math.Sqrt(gArea / Math.PI);
            depthIndex = averageDepth / (radius / 3);

            return depthIndex;
        }

        /// <summary>
        /// Length is the x extent of the first island only (islandNFO row 0); numIsle is not read.
        /// Example: x running from 3 to 11 gives 8. An empty point list leaves the sentinels in
        /// place, and MinValue − MaxValue overflows to negative infinity.
        /// </summary>
        public double ComputeLength(List<PolyLine> contourXY, int numIsle, int[,] islandNFO)
        {
            double X_max = double.MinValue;
            double X_min = double.MaxValue;

            for (int i = 0; i < contourXY[islandNFO[0, 1]].PointList.Count; i++)
            {
                X_max = Math.Max(X_max, contourXY[islandNFO[0, 1]].PointList[i].X);
                X_min = Math.Min(X_min, contourXY[islandNFO[0, 1]].PointList[i].X);
            }
            return (X_max - X_min);
        }

        /// <summary>
        /// Width is the y extent of the first island, found the same way as ComputeLength.
        /// </summary>
        public double ComputeWidth(List<PolyLine> contourXY, int numIsle, int[,] islandNFO)
        {
            double Y_max = double.MinValue;
            double Y_min = double.MaxValue;

            for (int i = 0; i < contourXY[islandNFO[0, 1]].PointList.Count; i++)
            {
                Y_max = Math.Max(Y_max, contourXY[islandNFO[0, 1]].PointList[i].Y);
                Y_min = Math.Min(Y_min, contourXY[islandNFO[0, 1]].PointList[i].Y);
            }
            return (Y_max - Y_min);
        }

        // Tests whether a point (testx, testy) is inside a polygon
        private bool pnpoly(int k, List<PolyLine> contourXY, int[,] islandNFO, double testx, double testy)
        {
            // Uses even–odd ray casting over island k, visiting each edge (j,i) and starting with
            // the edge from the last point back to the first. The flag toggles when an edge
            // straddles testy and its crossing lies to the right of testx, so an odd number of
            // crossings means inside. Example: for the square (0,0)–(2,2), point (1,1) crosses
            // only the right edge and returns true.
            int nVert = islandNFO[k, 2];       // this is the number of vertices in the polygon defined by the contour
            int i;
            int j = 0;
            bool c = false;

            for (i = 0, j = nVert - 1; i < nVert; j = i++)
            {
                // The straddle test comes first and && short-circuits, so the division runs only
                // when the edge's two y values differ and cannot divide by zero.
                if (((contourXY[islandNFO[k, 1]].PointList[i].Y > testy) != (contourXY[islandNFO[k, 1]].PointList[j].Y > testy)) && (testx < (contourXY[islandNFO[k, 1]].PointList[j].X - contourXY[islandNFO[k, 1]].PointList[i].X) * (testy - contourXY[islandNFO[k, 1]].PointList[i].Y) / (contourXY[islandNFO[k, 1]].PointList[j].Y - contourXY[islandNFO[k, 1]].PointList[i].Y) + contourXY[islandNFO[k, 1]].PointList[i].X))
                {
                    c = !c;
                }
            }

            return c;
        }
    }

}
