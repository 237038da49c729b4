/*
 * Turns gridded aircraft noise values into runway and airport noise grids. Decibel values are read
 * and converted to linear energy (10^(dB/10)), weighted by schedule operations or runway shares,
 * summed, and converted back to decibels with an offset that depends on the metric. Most methods
 * size and loop over the shared numRows field, so it must be set first, through a constructor or
 * CheckNoiseReport. Several methods write into the arrays or lists they are given, and
 * OperationsAdjustment adds into the caller's jagged array, so repeated calls for different
 * aircraft add up. Runway grids can be mirrored across y = 0, re-sampled in a rotated frame with
 * alglib bilinear splines, and summed into one airport grid that feeds class contributions and
 * population counts.
 */
using System;
using System.Collections;
using System.Linq;
using System.IO;


namespace RANGG_V10
{
    /// <summary>
    /// Holds only grid sizes and a file reader; every result is returned as a new or reused array,
    /// and methods share nothing beyond numRows, numCols and numGrids.
    /// </summary>
    class Grids
    {
        /// <summary>
        /// Row count that every per-row loop and most output sizes use; it must match the row count
        /// of the grids passed in, or the loops either stop short or index past the end.
        /// </summary>
        public int numRows;
        /// <summary>
        /// Read only by ClassContributions, where numGrids + numCols - 1 gives the output width.
        /// </summary>
        int numCols;
        /// <summary>
        /// Number of class grids that ClassContributions expects in classNoise; only the
        /// three-argument constructor sets it.
        /// </summary>
        int numGrids;
        /// <summary>
        /// Only the parameterless constructor creates this reader, so CheckNoiseReport works only
        /// on an instance built that way.
        /// </summary>
        Inputs Reader;

        //Constructor
        public Grids(int rows, int cols)
        {
            this.numRows = rows;
            this.numCols = cols;
        }

        /// <summary>
        /// Leaves numCols and numGrids at 0, which is enough for every method except
        /// ClassContributions.
        /// </summary>
        public Grids(int rows)
        {
            this.numRows = rows;
        }

        public Grids(int rows, int cols, int grids)
        {
            this.numRows = rows;
            this.numCols = cols;
            this.numGrids = grids;
        }
        /// <summary>
        /// Sets no sizes; numRows stays 0 until CheckNoiseReport fills it from the file.
        /// </summary>
        public Grids()
        {
            Reader = new Inputs();
        }

        /// <summary>
        /// Reads a file as rows of fields and returns its first two fields per row as doubles,
        /// skipping the first row; the data row count is written both to the ref argument and to
        /// numRows, so later calls on this instance use it.
        /// </summary>
        public double[,] CheckNoiseReport(string filename, ref int row)
        {
            ArrayList data = new ArrayList();
            data = Reader.ReadData(filename);

            // The first row is treated as a header, so a file with 11 rows gives row = 10 and a 10
            // x 2 grid.
            row = data.Count - 1;

            double[,] resultGrid = new double[row, 2];

            for (int i = 1; i < data.Count; i++)
            {
                ArrayList _store = (ArrayList)data[i];
                resultGrid[i - 1, 0] = Convert.ToDouble(_store[0]);
                resultGrid[i - 1, 1] = Convert.ToDouble(_store[1]);
            }

            this.numRows = row;
            return resultGrid;
        }

        //Convert dB values ro Energy (10^(dB/10))
        public double[,] ConvertGridToEnergy(ArrayList noiseGrid)
        {
            // The first row of noiseGrid sets the column count: with 7 fields, the first two are
            // dropped and numAC = 5 energy columns are produced per row.
            ArrayList store = (ArrayList)noiseGrid[0];
            int numAC = store.Count - 2;
            // Removing the first row shifts every data row down, so noiseGrid[i] below is the i-th
            // data row; the caller's list is changed by this call.
            noiseGrid.RemoveAt(0);

            double[,] resultGrid = new double[this.numRows, numAC];

            for (int i = 0; i < numRows; i++)
            {
                store = (ArrayList)noiseGrid[i];
                // The leading two fields are removed from each caller row in place, so calling
                // this twice on the same list would drop two more columns.
                store.RemoveRange(0, 2);
                for (int j = 0; j < numAC; j++)
                {
                    // Converts decibels to energy, for example 60 dB becomes 10^6 and 63 dB about
                    // 2.0 x 10^6, so the values can be added linearly.
                    resultGrid[i, j] = Math.Pow(10, Convert.ToDouble(store[j]) / 10);
                }
            }
            return resultGrid;
        }

        /// <summary>
        /// Does the same conversion as ConvertGridToEnergy but keeps the ArrayList rows,
        /// overwriting each value with its energy; the returned list holds the same row objects as
        /// the caller's list, not copies.
        /// </summary>
        public ArrayList MasterConvertGridToEnergy(ArrayList noiseGrid)
        {
            ArrayList store = (ArrayList)noiseGrid[0];
            ArrayList storeNew = new ArrayList();
            int numAC = store.Count - 2;
            noiseGrid.RemoveAt(0);

            // Loops over numRows, not noiseGrid.Count, so numRows must already equal the number of
            // data rows.
            for (int i = 0; i < numRows; i++)
            {
                store = (ArrayList)noiseGrid[i];
                store.RemoveRange(0, 2);
                for (int j = 0; j < numAC; j++)
                {
                    store[j] = Math.Pow(10, Convert.ToDouble(store[j]) / 10);
                }

                storeNew.Add(store);
            }
            return storeNew;
        }

        /// <summary>
        /// Copies columns 0 and 1 of each row and accumulates two weighted energy sums: column 2
        /// from the stage column picked per schedule row, column 3 always from the last column.
        /// </summary>
        private double[,] OpsAdj(double[,] acGrid, double[,] schedInfo, int[] stageInfo)
        {
            double[,] outMasterGrid = new double[numRows, 4];
            double arrivalOps, arrGain, depOps, depGain;
            int adjStage;
            // The last column index is used for every departure term; the stage column must stay
            // below it.
            int depCol = acGrid.GetLength(1)-1;

            for (int at = 0; at < numRows; at++)
            {
                outMasterGrid[at, 0] = acGrid[at, 0];
                outMasterGrid[at, 1] = acGrid[at, 1];

                for (int i = 0; i < schedInfo.GetLength(0); i++)
                {
                    depOps = schedInfo[i, 0];
                    depGain = schedInfo[i, 1];
                    arrivalOps = schedInfo[i, 2];
                    arrGain = schedInfo[i, 3];

                    // Adjusting for test files

                    adjStage = stageInfo[i] + 1;

                    // Clamps the stage column: anything at or past depCol is stepped down to
                    // depCol - 1, but never below 1. With depCol = 5, stage 5 gives adjStage 6,
                    // which ends at 4; stage 2 gives 3 and is left as is.
                    for (; adjStage >= depCol && adjStage > 1; adjStage--) 
                    {}                   

                    // Each schedule row adds E x (ops + 10 x gain), so with E = 100, ops = 2 and
                    // gain = 0.5 the sum grows by 700.
                    outMasterGrid[at, 2] = outMasterGrid[at, 2] + (arrivalOps * acGrid[at,adjStage]) + (arrGain * 10 * acGrid[at,adjStage]);
                    outMasterGrid[at, 3] = outMasterGrid[at, 3] + (depOps * acGrid[at,depCol]) + (depGain * 10 * acGrid[at,depCol]);
                }
            }
            return outMasterGrid;
        }

        private double[,] OpsAdj(ArrayList acGrid, double[,] schedInfo, int[] stageInfo)
        {
            double[,] outMasterGrid = new double[numRows, 4];
            double arrivalOps, arrGain, depOps, depGain;
            int adjStage;
            ArrayList acStore = (ArrayList)acGrid[0];
            int depCol = acStore.Count-1;

            for (int at = 0; at < numRows; at++)
            {
                acStore = (ArrayList)acGrid[at];
                outMasterGrid[at, 0] = Convert.ToDouble(acStore[0]);
                outMasterGrid[at, 1] = Convert.ToDouble(acStore[1]);

                for (int i = 0; i < schedInfo.GetLength(0); i++)
                {
                    depOps = schedInfo[i, 0];
                    depGain = schedInfo[i, 1];
                    arrivalOps = schedInfo[i, 2];
                    arrGain = schedInfo[i, 3];

                    // Adjusting for test files

                    adjStage = stageInfo[i] + 1;

                    for (; adjStage >= depCol && adjStage > 1; adjStage--)
                    { }

                    outMasterGrid[at, 2] = outMasterGrid[at, 2] + (arrivalOps * Convert.ToDouble(acStore[adjStage])) + (arrGain * 10 * Convert.ToDouble(acStore[adjStage]));
                    outMasterGrid[at, 3] = outMasterGrid[at, 3] + (depOps * Convert.ToDouble(acStore[depCol])) + (depGain * 10 * Convert.ToDouble(acStore[depCol]));
                }
            }
            return outMasterGrid;
        }

        /// <summary>
        /// Adds columns 2 and 3 across the first numAC grids in the energy domain; columns 0 and 1
        /// come from the first grid only, so all grids must share row order and coordinates.
        /// </summary>
        private double[,] EnergySumming(double[][,] energyGrid, int numAC)
        {
            double[,] outMasterGrid = new double[numRows, 4];

            for (int r = 0; r < numRows; r++)
            {
                outMasterGrid[r, 0] = energyGrid[0][r, 0];
                outMasterGrid[r, 1] = energyGrid[0][r, 1];

                for (int ac = 0; ac < numAC; ac++)
                {
                    outMasterGrid[r, 2] = outMasterGrid[r, 2] + energyGrid[ac][r, 2];
                    outMasterGrid[r, 3] = outMasterGrid[r, 3] + energyGrid[ac][r, 3];
                }
            }
            return outMasterGrid;
        }

        //overflow ontours only - not using adjusted operations
        private double[,] OverflowEnergySumming(double[][,] energyGrid, int rowSize, int numgrids)
        {

            // Keeps columns 0 and 1 from the first grid and sums only column 2 over numgrids
            // grids, for rowSize rows rather than numRows.
            double[,] outMasterGrid = new double[rowSize, 3];
            int columns = 3;

            for (int r = 0; r < rowSize; r++)
            {
                for (int i = 0; i < columns; i++)
                {
                    if (i < 2)
                    {
                        outMasterGrid[r, i] = energyGrid[0][r, i];
                    }
                    else
                    {
                        for (int ac = 0; ac < numgrids; ac++)
                        {
                            outMasterGrid[r, i] = outMasterGrid[r, i] + energyGrid[ac][r, i];
                        }
                    }
                }
            }
            return outMasterGrid;
        }

        //Combining Append and Departures (for total) 
        private double[] CombineAppDep(double[,] energySum)
        {

            // Adds the two energy columns of each row into one total per row; both columns must
            // still be in energy, not decibels, for the sum to be meaningful.
            double[] energyGridSum = new double[numRows];

            for (int r = 0; r < numRows; r++)
            {
                energyGridSum[r] = energySum[r, 0] + energySum[r, 1];
            }
            return energyGridSum;
        }

        /// <summary>
        /// Like CombineAppDep, but also keeps both input columns, giving a 3-column grid with their
        /// sum in column 2.
        /// </summary>
        private double[,] CombineAppDepOld(double[,] energySum)
        {
            double[,] energyGridSum = new double[numRows, 3];

            for (int r = 0; r < numRows; r++)
            {
                energyGridSum[r, 0] = energySum[r, 0];
                energyGridSum[r, 1] = energySum[r, 1];
                energyGridSum[r, 2] = energySum[r, 0] + energySum[r, 1];
            }
            return energyGridSum;
        }

        /// <summary>
        /// Converts the energy in column 2 to decibels as 10 x log10(E) minus a constant chosen by
        /// metricFlag, keeping columns 0 and 1; a zero energy gives negative infinity.
        /// </summary>
        private double[,] ConvertGridToDNL(double[,] energyGrid, int metricFlag, int roundFlag)
        {
            double[,] dnlGrid = new double[numRows, 3];

            for (int r = 0; r < numRows; r++)
            {
                dnlGrid[r, 0] = energyGrid[r, 0];
                dnlGrid[r, 1] = energyGrid[r, 1];

                // metricFlag 0 selects one offset and any other value selects the second;
                // roundFlag 0 keeps full precision, 1 rounds to two places, and anything else
                // rounds to one place.
                if (metricFlag == 0)
                {
                    if (roundFlag == 0)  //no rounding
                    {
                        // For E = 10^8, 10 x log10(E) is 80, so this gives 30.63486258; roundFlag
                        // 1 yields 30.63 and the default yields 30.6.
                        dnlGrid[r, 2] = 10 * Math.Log10(energyGrid[r, 2]) - 49.36513742;
                    }
                    else if (roundFlag == 1) //round to hundredth 
                    {
                        dnlGrid[r, 2] = Math.Round(10 * Math.Log10(energyGrid[r, 2]) - 49.36513742, 2);
                    }
                    else  //round to tenth, default
                    {
                        dnlGrid[r, 2] = Math.Round(10 * Math.Log10(energyGrid[r, 2]) - 49.36513742, 1);
                    }
                }
                else
                {
                    if (roundFlag == 0)  //no rounding
                    {
                        dnlGrid[r, 2] = 10 * Math.Log10(energyGrid[r, 2]) - 74.98806607;
                    }
                    else if (roundFlag == 1) //round to hundredth 
                    {
                        dnlGrid[r, 2] = Math.Round(10 * Math.Log10(energyGrid[r, 2]) - 74.98806607, 2);
                    }
                    else  //round to tenth, default
                    {
                        dnlGrid[r, 2] = Math.Round(10 * Math.Log10(energyGrid[r, 2]) - 74.98806607, 1);
                    }
                }

            }
            return dnlGrid;
        }

        /// <summary>
        /// Same conversion as the grid overload, but energy comes from a flat array and the x and y
        /// columns are taken from xyPts, whose rows must line up with energyGrid.
        /// </summary>
        private double[,] ConvertGridToDNL(double[] energyGrid, int metricFlag, int roundFlag, double[,] xyPts)
        {
            double[,] dnlGrid = new double[numRows, 3];

            for (int r = 0; r < numRows; r++)
            {
                dnlGrid[r, 0] = xyPts[r, 0];
                dnlGrid[r, 1] = xyPts[r, 1];

                if (metricFlag == 0)
                {
                    if (roundFlag == 0)  //no rounding
                    {
                        dnlGrid[r, 2] = 10 * Math.Log10(energyGrid[r]) - 49.36513742;
                    }
                    else if (roundFlag == 1) //round to hundredth 
                    {
                        dnlGrid[r, 2] = Math.Round(10 * Math.Log10(energyGrid[r]) - 49.36513742, 2);
                    }
                    else  //round to tenth, default
                    {
                        dnlGrid[r, 2] = Math.Round(10 * Math.Log10(energyGrid[r]) - 49.36513742, 1);
                    }
                }
                else
                {
                    if (roundFlag == 0)  //no rounding
                    {
                        dnlGrid[r, 2] = 10 * Math.Log10(energyGrid[r]) - 74.98806607;
                    }
                    else if (roundFlag == 1) //round to hundredth 
                    {
                        dnlGrid[r, 2] = Math.Round(10 * Math.Log10(energyGrid[r]) - 74.98806607, 2);
                    }
                    else  //round to tenth, default
                    {
                        dnlGrid[r, 2] = Math.Round(10 * Math.Log10(energyGrid[r]) - 74.98806607, 1);
                    }
                }

            }
            return dnlGrid;
        }

        //Fliping the grids over the x-axis to account for cut off grids at y = 0
        private double[,] MirrorGrid(double[,] inputGrid)
        {
            // Builds the reflection of a grid below the x axis: every row with non-zero y gets its
            // y negated, and rows at y = 0 are left out so they appear only once after GridCombo.
            int outGridCols = 3;            //X, Y, db 
            int negCnt = 0;                 // Number of rows with negative Y coordinates

            double[] xGrid = new double[numRows];
            double[] yGrid = new double[numRows];
            double[] dbGrid = new double[numRows];
            int xGridCnt, rowCounter, i;

            for (int k = 0; k < numRows; k++)
            {
                // negCnt also serves as the write index, so kept rows are packed at the front in
                // their original order.
                if (inputGrid[k, 1] != 0)
                {
                    xGrid[negCnt] = inputGrid[k, 0];
                    yGrid[negCnt] = inputGrid[k, 1] * -1;
                    dbGrid[negCnt] = inputGrid[k, 2];
                    negCnt++;
                }
            }

            //Trimmming the arrays
            Array.Resize(ref xGrid, negCnt);
            Array.Resize(ref yGrid, negCnt);
            Array.Resize(ref dbGrid, negCnt);

            // The number of distinct x values is taken as the length of one block of rows sharing
            // a y value; the reordering below assumes every block has exactly this many rows.
            xGridCnt = xGrid.Distinct().Count();

            double[,] negativeFlippedGrid = new double[negCnt, outGridCols];

            //Copy the x and y coordinates and the mirrored dbGrid to array
            rowCounter = 0;
            int rowsGoneBy = 0;
            int adjCnt = xGridCnt;
            for (i=0; i < negCnt; i++)
            {
                // Reverses the order of the blocks while keeping row order inside each block. With
                // 3 x values and 6 kept rows, rows 0 to 2 read from indices 3 to 5; at i = 3
                // adjCnt becomes 9, so rows 3 to 5 read from indices 0 to 2. If the input y rose
                // block by block, the flipped y now rises too.
                if ((i - rowsGoneBy) == xGridCnt)
                {
                    rowCounter++;
                    rowsGoneBy = rowCounter * xGridCnt;
                    adjCnt = xGridCnt + (rowCounter * xGridCnt) + rowsGoneBy;
                }

                // The source index is negCnt + i - adjCnt; it stays in range only when negCnt is a
                // whole multiple of xGridCnt.
                negativeFlippedGrid[i, 0] = xGrid[negCnt + i - adjCnt];
                negativeFlippedGrid[i, 1] = yGrid[negCnt + i - adjCnt];
                negativeFlippedGrid[i, 2] = dbGrid[negCnt + i - adjCnt];
            }
            return negativeFlippedGrid; // - now we have a negative grid flipped
        }

        /// <summary>
        /// Places the mirrored rows first and the original rows after them. With MirrorGrid output,
        /// this runs from the most negative y up through y = 0 when the original grid rose in y.
        /// </summary>
        private double[,] GridCombo(double[,] origGrid, double[,] mirroredGrid)
        {
            //will combine the mirrored grid with the existing y = 0 grid into one larger grid
            int origGridRows = origGrid.GetLength(0);
            int mirroredGridRows = mirroredGrid.GetLength(0);
            double[,] grid = new double[origGridRows+mirroredGridRows, 3];

            for (int gc = 0; gc < mirroredGridRows; gc++)
            {
                grid[gc, 0] = mirroredGrid[gc, 0];
                grid[gc, 1] = mirroredGrid[gc, 1];
                grid[gc, 2] = mirroredGrid[gc, 2];
            }
            for (int gc = mirroredGridRows; gc < (mirroredGridRows + origGridRows); gc++)
            {
                grid[gc, 0] = origGrid[gc - mirroredGridRows, 0];
                grid[gc, 1] = origGrid[gc - mirroredGridRows, 1];
                grid[gc, 2] = origGrid[gc - mirroredGridRows, 2];
            }

            return grid;
        }

        /// <summary>
        /// Re-samples one grid in a shifted and rotated frame: a bilinear spline is built from the
        /// grid's own values, and each point's value is replaced by the spline value at its
        /// transformed position.
        /// </summary>
        public double[,] RwyGridInterp(double[,] runwayGrid, double transX, double transY, double rot)
        {
            // result is the same array as runwayGrid, so column 2 of the caller's grid is
            // overwritten; the spline is built from the dbGrid copy first, so those writes do not
            // affect the interpolation.
            double[,] result = runwayGrid;

            double[] xGrid = new double[runwayGrid.GetLength(0)];
            double[] yGrid = new double[runwayGrid.GetLength(0)];
            double[] dbGrid = new double[runwayGrid.GetLength(0)];

            for (int i = 0; i < runwayGrid.GetLength(0); i++)
            {
                xGrid[i] = runwayGrid[i, 0];
                yGrid[i] = runwayGrid[i, 1];
                dbGrid[i] = runwayGrid[i, 2];
            }

            // Distinct keeps first-seen order, so the axes stay in grid order only if x repeats
            // the same sequence for every y.
            xGrid = xGrid.Distinct().ToArray();
            yGrid = yGrid.Distinct().ToArray();

            alglib.spline2dinterpolant s;
            // alglib reads the values with x varying fastest, so dbGrid must list every x for one
            // y before moving to the next y.
            alglib.spline2dbuildbilinearv(xGrid, xGrid.GetLength(0), yGrid, yGrid.GetLength(0), dbGrid, 1, out s);
            double rotY;
            double rotX;

            for (int i = 0; i < runwayGrid.GetLength(0); i++)
            {
                // Shifts by (transX, transY) and rotates by 360 - rot degrees. With no shift and
                // rot = 90, point (0, 1) maps to (1, 0); rounding to four places removes the tiny
                // residue that cos(270 degrees) leaves in double arithmetic.
                rotX = Math.Round(((runwayGrid[i, 0] - transX) * (Math.Cos((360 - rot) * Math.PI / 180))) - ((runwayGrid[i, 1] - transY) * (Math.Sin((360 - rot) * (Math.PI) / 180))), 4);
                rotY = Math.Round(((runwayGrid[i, 0] - transX) * (Math.Sin((360 - rot) * (Math.PI) / 180))) + ((runwayGrid[i, 1] - transY) * Math.Cos((360 - rot) * (Math.PI) / 180)), 4);
                result[i, 2] = alglib.spline2dcalc(s, rotX, rotY);
            }
            return result;
        }

        //Runway specific, doing the rotation and k files first, so it can do 2dspline interpolation
        public double[][,] RwyGridInterp(double[][,] runwayGrid, double[,] runwayGeo)
        {
            // Applies the single-grid re-sampling to each runway grid, with runwayGeo row r giving
            // the shift in columns 1 and 2 and the rotation in column 3; the original coordinates
            // are kept and only column 2 changes.
            double[][,] RwySpline = new double[runwayGrid.GetLength(0)][,];

            for (int r = 0; r < runwayGrid.GetLength(0); r++)
            {
                double transX = runwayGeo[r, 1];
                double transY = runwayGeo[r, 2];
                double rot = runwayGeo[r, 3];

                double rotX;
                double rotY;
                // The work arrays are sized from the first runway's grid, so every runway grid
                // must have the same row count.
                double[] xGrid = new double[runwayGrid[0].GetLength(0)];
                double[] yGrid = new double[runwayGrid[0].GetLength(0)];
                double[] dbGrid = new double[runwayGrid[0].GetLength(0)];
                RwySpline[r] = new double[runwayGrid[r].GetLength(0), 3];

                // When shift and rotation are all zero, the input grid is returned by reference
                // instead of a re-sampled copy.
                if (runwayGeo[r, 1] == 0 && runwayGeo[r, 2] == 0 && runwayGeo[r, 3] == 0)
                {
                    RwySpline[r] = runwayGrid[r];  //no gid created, skip and move to next runway
                }
                else
                {
                    //Interpolate the gridded values
                    for (int i = 0; i < runwayGrid[r].GetLength(0); i++)
                    {
                        xGrid[i] = runwayGrid[r][i, 0];
                        yGrid[i] = runwayGrid[r][i, 1];
                        dbGrid[i] = runwayGrid[r][i, 2];
                    }
                    xGrid = xGrid.Distinct().ToArray();
                    yGrid = yGrid.Distinct().ToArray();

                    // A negative infinity in the first value comes from log10 of zero energy; such
                    // a grid is copied unchanged instead of being fed to the spline.
                    if (!double.IsNegativeInfinity(dbGrid[0]))  //Fixes an issue when contours are really small
                    {

                        alglib.spline2dinterpolant s;
                        alglib.spline2dbuildbilinearv(xGrid, xGrid.GetLength(0), yGrid, yGrid.GetLength(0), dbGrid, 1, out s);

                        for (int i = 0; i < runwayGrid[r].GetLength(0); i++)
                        {
                            rotX = Math.Round(((runwayGrid[r][i, 0] - transX) * (Math.Cos((360 - rot) * Math.PI / 180))) - ((runwayGrid[r][i, 1] - transY) * (Math.Sin((360 - rot) * (Math.PI) / 180))), 4);
                            rotY = Math.Round(((runwayGrid[r][i, 0] - transX) * (Math.Sin((360 - rot) * (Math.PI) / 180))) + ((runwayGrid[r][i, 1] - transY) * Math.Cos((360 - rot) * (Math.PI) / 180)), 4);
                            RwySpline[r][i, 0] = runwayGrid[r][i, 0];        // Return the original coordinates
                            RwySpline[r][i, 1] = runwayGrid[r][i, 1];
                            RwySpline[r][i, 2] = alglib.spline2dcalc(s, rotX, rotY); 
                        }
                    }
                    else
                    {
                        for (int i = 0; i < runwayGrid[r].GetLength(0); i++)
                        {
                            RwySpline[r][i, 0] = runwayGrid[r][i, 0];
                            RwySpline[r][i, 1] = runwayGrid[r][i, 1];
                            RwySpline[r][i, 2] = runwayGrid[r][i, 2];
                        }

                    }
                }
            }
            return RwySpline;
        }

        //Aggregating the Combo Grids
        public double[,] AptGridSum(double[][,] runwayGrids, int printFlag, string aptDir, string schedName, string geoName, string caseNum)
        {
            // Combines the runway grids into one airport grid by adding them in the energy domain,
            // taking coordinates from the first grid; the first grid is cloned, so no input array
            // is changed.
            double[,] comboGrid = (double[,])runwayGrids[0].Clone();

            for (int rw = 1; rw < runwayGrids.GetLength(0); rw++)
            {
                for (int count = 0; count < runwayGrids[0].GetLength(0); count++)
                {
                    // Adds two decibel values through their energies: 60 dB and 60 dB give 10 x
                    // log10(2 x 10^6) = 63.01 dB, and 60 dB with 50 dB gives about 60.41 dB.
                    comboGrid[count, 2] = 10 * Math.Log10(Math.Pow(10, comboGrid[count, 2] / 10) + Math.Pow(10, runwayGrids[rw][count, 2] / 10));
                }
            }
            if (printFlag == 1)  //Set on check box
            {
                // Changes the process-wide current directory into OUT and then aptDir, both
                // relative to where it currently is, so the output file lands in that folder.
                Directory.SetCurrentDirectory("OUT");

                Directory.CreateDirectory(aptDir);

                Directory.SetCurrentDirectory(aptDir);

                Outputs Print = new Outputs();
                Print.AirportGrids(comboGrid, schedName, geoName, caseNum);
                // Two steps up return to the starting directory only when aptDir is a single
                // folder name.
                Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory())); // going one directory level up
                Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory())); // and again
            }

            return comboGrid;
        }

        /// <summary>
        /// For each runway, scales column 0 of every row by the runway's share in column 6 and
        /// column 1 by the share in column 5; a share of zero stores 1 instead of a product.
        /// </summary>
        public double[][,] AppDepDistribution(double[,] runwayGrid, double[,] runwayGeom)
        {
            //Pulling in the dep and arrival percentages
            double[][,] distGrid = new double[runwayGeom.GetLength(0)][,];
            for (int r = 0; r < runwayGeom.GetLength(0); r++)
            {
                double arrival = runwayGeom[r, 5];
                double dep = runwayGeom[r, 6];

                distGrid[r] = new double[numRows, 2];

                for (int i = 0; i < runwayGrid.GetLength(0); i++)
                {
                    // Writing 1 rather than 0 keeps a later 10 x log10 finite.
                    if (dep == 0)
                    {
                        distGrid[r][i, 0] = 1;
                    }
                    else
                    {
                        distGrid[r][i, 0] = runwayGrid[i, 0] * dep;
                    }

                    if (arrival == 0)
                    {
                        distGrid[r][i, 1] = 1;
                    }
                    else
                    {
                        distGrid[r][i, 1] = runwayGrid[i, 1] * arrival;
                    }
                }
            }
            return distGrid;
        }

        /// <summary>
        /// Scales both columns of every row by the runway's share in column 4; a zero share stores
        /// 1 in both columns instead.
        /// </summary>
        public double[][,] UtilDistribution(double[,] runwayGrid, double[,] runwayGeom)
        {
            //Pulling in the Utilization percentages
            double[][,] distGrid = new double[runwayGeom.GetLength(0)][,];
            for (int r = 0; r < runwayGeom.GetLength(0); r++)
            {
                double util = runwayGeom[r, 4];

                distGrid[r] = new double[numRows, 2];

                for (int i=0; i<runwayGrid.GetLength(0); i++)
                {
                    if (util == 0)
                    {
                        distGrid[r][i, 0] = 1;
                        distGrid[r][i, 1] = 1;
                    }
                    else
                    {
                        distGrid[r][i, 0] = runwayGrid[i, 0] * util;
                        distGrid[r][i, 1] = runwayGrid[i, 1] * util;
                    }
                }
            }
            return distGrid;
        }
            
        /// <summary>
        /// Adds one aircraft's weighted energy into each runway's 2-column grid, with column 0
        /// using the stage column and column 1 using the last column. The returned array is
        /// currentGrid itself, so calling this for each aircraft with the previous result
        /// accumulates all of them.
        /// </summary>
        public double[][,] OperationsAdjustment(ArrayList acGrid, double[,] schedFull, string aircraft, int numRunways, double[,] runwayGeo, double[][,] currentGrid, string[] aircraftList)
        {
            //Handle on the .k file data
            
            Inputs Reader = new Inputs();
            // Each schedule row carries a runway id in column 0, departure and arrival weights in
            // columns 1 to 4, and a stage number in column 5.
            double[,] schedInfo = Reader.AircraftSchedule(schedFull, aircraft, numRunways, runwayGeo, aircraftList);
            double[][,] outMasterGrid = currentGrid;
            
            double adjArr, adjArrStage, adjDep, adjDepStage;
            int adjStage;            


            ArrayList acStore = (ArrayList)acGrid[0];
            // The departure column is the last field of the first row; all rows are assumed to
            // have the same field count.
            int depCol = acStore.Count-1;

            //for each runway
            for (int rw = 0; rw < numRunways; rw++)
            {
                //Each runway gets its own bulk combined grid to turn it into runway specific grids - initialize here first
                if (outMasterGrid[rw] == null)
                {
                    outMasterGrid[rw] = new double[numRows, 2];
                }    
                //for each row in the grid
                for (int row = 0; row < numRows; row++)
                {
                    acStore = (ArrayList)acGrid[row];
                    for (int i = 0; i < schedInfo.GetLength(0); i++)
                    {
                        // Only schedule rows whose runway id equals column 0 of this runway's
                        // geometry row add to this runway's grid.
                        if (schedInfo[i, 0] == runwayGeo[rw, 0])
                        {
                            adjDep = schedInfo[i, 1];
                            adjDepStage = schedInfo[i, 2];
                            adjArr = schedInfo[i, 3];
                            adjArrStage = schedInfo[i, 4];
                            
                            //Adjusting for test files
                            adjStage = (int)schedInfo[i, 5] - 1;
                            // Stage s maps to column s - 1 and is clamped below depCol, but not
                            // below 1: with depCol = 4, stage 9 gives 8, which ends at 3.
                            for (; adjStage >= depCol && adjStage > 1; adjStage--)
                            { }

                            // Each match adds E x (weight + 10 x stage weight); with E = 50,
                            // weight 3 and stage weight 0.2 the cell grows by 250.
                            outMasterGrid[rw][row, 0] = outMasterGrid[rw][row, 0] + (adjArr * Convert.ToDouble(acStore[adjStage])) + (adjArrStage * 10 * Convert.ToDouble(acStore[adjStage]));
                            outMasterGrid[rw][row, 1] = outMasterGrid[rw][row, 1] + (adjDep * Convert.ToDouble(acStore[depCol])) + (adjDepStage * 10 * Convert.ToDouble(acStore[depCol]));
                        }
                    }
                }
                //dealing with the blank grids
                for (int row = 0; row < numRows; row++)
                {
                    // Cells where nothing was added are set to 1 in both columns; because the
                    // array is reused across calls, that 1 becomes the starting value for any
                    // later call's sums.
                    if (outMasterGrid[rw][row, 0] == 0 && outMasterGrid[rw][row, 1] == 0)
                    {
                        outMasterGrid[rw][row, 0] = 1;
                        outMasterGrid[rw][row, 1] = 1;
                    }
                }
            }
            return outMasterGrid;
        }

        /// <summary>
        /// Operational Adjustment for Runway Specific v Schedule Filters
        /// </summary>
        public double[][,] OperationsAdjustmentByRunway(ArrayList acGrid, double[,] schedFull, string aircraft, int numRunways, int rwyIndex, double[,] runwayGeo, double[][,] currentGrid, string[] aircraftList)
        {
            //Handle on the .k file data
            Inputs Reader = new Inputs();
            // Works like OperationsAdjustment but only on the grid at rwyIndex, and the schedule
            // rows come already filtered, so they have no runway id column and every row applies.
            double[,] schedInfo = Reader.AircraftScheduleByRunway(schedFull, aircraft, numRunways, rwyIndex, runwayGeo, aircraftList);
            double[][,] outMasterGrid = currentGrid;

            double adjArr, adjArrStage, adjDep, adjDepStage;
            int adjStage;
            ArrayList acStore = (ArrayList)acGrid[0];
            int depCol = acStore.Count - 1;

            //Each runway gets its own bulk combined grid to turn it into runway specific grids - initialize here first
            if (outMasterGrid[rwyIndex] == null)
            {
                outMasterGrid[rwyIndex] = new double[numRows, 2];
            }
            //for each row in the grid
            for (int row = 0; row < numRows; row++)
            {
                acStore = (ArrayList)acGrid[row];
                // Columns 0 to 3 hold the departure and arrival weights and column 4 the stage
                // number, one column earlier than in the all-runway schedule.
                for (int i = 0; i < schedInfo.GetLength(0); i++)
                {
                    {
                        adjDep = schedInfo[i, 0];
                        adjDepStage = schedInfo[i, 1];
                        adjArr = schedInfo[i, 2];
                        adjArrStage = schedInfo[i, 3];

                        //Adjusting for test files
                        adjStage = (int)schedInfo[i, 4] - 1;
                        for (; adjStage >= depCol && adjStage > 1; adjStage--)
                        { }

                        outMasterGrid[rwyIndex][row, 0] = outMasterGrid[rwyIndex][row, 0] + (adjArr * Convert.ToDouble(acStore[adjStage])) + (adjArrStage * 10 * Convert.ToDouble(acStore[adjStage]));
                        outMasterGrid[rwyIndex][row, 1] = outMasterGrid[rwyIndex][row, 1] + (adjDep * Convert.ToDouble(acStore[depCol])) + (adjDepStage * 10 * Convert.ToDouble(acStore[depCol]));
                    }
                }
            }
            //dealing with the blank grids
            for (int row = 0; row < numRows; row++)
            {
                if (outMasterGrid[rwyIndex][row, 0] == 0 && outMasterGrid[rwyIndex][row, 1] == 0)
                {
                    outMasterGrid[rwyIndex][row, 0] = 1;
                    outMasterGrid[rwyIndex][row, 1] = 1;
                }
            }            
            return outMasterGrid;
        }


        /// <summary>
        /// Same as the ArrayList overload of OperationsAdjustment, reading energies from a 2D array
        /// whose last column is the departure column.
        /// </summary>
        public double[][,] OperationsAdjustment(double[,] acGrid, double[,] schedFull, string aircraft, int numRunways, double[,] runwayGeo, double[][,] currentGrid, string[] aircraftList)
        {
            //Handle on the .k file data
            Inputs Reader = new Inputs();
            double[,] schedInfo = Reader.AircraftSchedule(schedFull, aircraft, numRunways, runwayGeo, aircraftList);
            double[][,] outMasterGrid = currentGrid;

            double adjArr, adjArrStage, adjDep, adjDepStage;
            int adjStage;
            int depCol = acGrid.GetLength(1) - 1;

            //for each runway
            for (int rw = 0; rw < numRunways; rw++)
            {
                //Each runway gets its own bulk combined grid to turn it into runway specific grids - initialize here first
                if (outMasterGrid[rw] == null)
                {
                    outMasterGrid[rw] = new double[numRows, 2];
                }
                //for each row in the grid
                for (int row = 0; row < numRows; row++)
                {
                    for (int i = 0; i < schedInfo.GetLength(0); i++)
                    {
                        if (schedInfo[i, 0] == runwayGeo[rw, 0])
                        {
                            adjDep = schedInfo[i, 1];
                            adjDepStage = schedInfo[i, 2];
                            adjArr = schedInfo[i, 3];
                            adjArrStage = schedInfo[i, 4];

                            //Adjusting for test files
                            adjStage = (int)schedInfo[i, 5] - 1;
                            for (; adjStage >= depCol && adjStage > 1; adjStage--)
                            { }

                            outMasterGrid[rw][row, 0] = outMasterGrid[rw][row, 0] + (adjArr * acGrid[row, adjStage]) + (adjArrStage * 10 * acGrid[row, adjStage]);
                            outMasterGrid[rw][row, 1] = outMasterGrid[rw][row, 1] + (adjDep * acGrid[row, depCol]) + (adjDepStage * 10 * acGrid[row, depCol]);
                        }
                    }
                }
                //dealing with the blank grids
                for (int row = 0; row < numRows; row++)
                {
                    if (outMasterGrid[rw][row, 0] == 0 && outMasterGrid[rw][row, 1] == 0)
                    {
                        outMasterGrid[rw][row, 0] = 1;
                        outMasterGrid[rw][row, 1] = 1;
                    }
                }
            }
            return outMasterGrid;
        }

        /// <summary>
        /// Turns each runway's two energy columns into one decibel grid with coordinates from
        /// coordinatePts; when mirrFlag is 1 the grid is extended below y = 0, so it then has more
        /// than numRows rows.
        /// </summary>
        public double[][,] RunwayLevelNoise(double[][,] runwayNoise, int metricFlag, int roundFlag, double[,] coordinatePts, int mirrFlag)
        {
            double[][,] convertGrid = new double[runwayNoise.GetLength(0)][,];
            double[] tempGrid = new double[numRows];
            double[,] outputGrid = new double[numRows, 3];
            double[,] mirroredGrid;


            for (int i = 0; i < runwayNoise.GetLength(0); i++)
            {
                //For each runway apply below
                tempGrid = CombineAppDep(runwayNoise[i]);

                // The mirror path needs a grid that is already in decibels, because MirrorGrid and
                // GridCombo copy column 2 as it is.
                if (mirrFlag == 1)
                {
                    outputGrid = ConvertGridToDNL(tempGrid, metricFlag, roundFlag, coordinatePts); //convert to DECIBELS
                    mirroredGrid = MirrorGrid(outputGrid);
                    convertGrid[i] = GridCombo(outputGrid, mirroredGrid);
                }
                else
                {
                    convertGrid[i] = ConvertGridToDNL(tempGrid, metricFlag, roundFlag, coordinatePts); //convert to DECIBELS
                }
                
            }
            return convertGrid;
        }

        /// <summary>
        /// For every point where the total level is at least 50 dB, stores each class's share of
        /// the total energy as a percentage. It also writes each class's mean share over those
        /// points into contribAvgs, which must hold at least numGrids entries.
        /// </summary>
        public double[,] ClassContributions(double[][,] classNoise, double[,] totalNoise, string caseNum, string schedule, string geoInd, string[] classList, int printFlag, int avgPrntFlg, ref double[] contribAvgs)
        {
            // With numCols = 3 the width is two coordinate columns plus one per class; smaller
            // numCols leaves too few columns for the writes at vc + 2.
            double[,] outGrid = new double[numRows, numGrids + numCols - 1];
            int contribGridRow = 0;

            for (int r = 0; r < numRows; r++)
            {
                // Kept rows are packed from the top, so contribGridRow ends as the number of
                // points at or above 50 dB.
                if (totalNoise[r, 2] >= 50)
                {
                    outGrid[contribGridRow, 0] = totalNoise[r, 0];
                    outGrid[contribGridRow, 1] = totalNoise[r, 1];

                    for (int vc = 0; vc < numGrids; vc++)
                    {
                        // The ratio of energies is 10^((class - total)/10): a class at 57 dB under
                        // a 60 dB total gives 100 x 10^-0.3, about 50.1 percent.
                        double vcPercent = 100 * Math.Pow(10, classNoise[vc][r, 2] / 10) / Math.Pow(10, totalNoise[r, 2] / 10);
                        outGrid[contribGridRow, vc + 2] = vcPercent;
                    }
                    contribGridRow++;
                }
            }


            double[,] outFinal = new double[contribGridRow + 0, numGrids + numCols - 1];   //Trimming the Grid

            // Array.Copy treats both 2D arrays as flat row-major sequences, so copying
            // contribGridRow x width values moves exactly the packed rows because both arrays have
            // the same width.
            Array.Copy(outGrid, outFinal, contribGridRow * (numGrids + numCols - 1));

            //Averages - if there are values above 50dB
            if (contribGridRow > 0)
            {
                // When no point reaches 50 dB, contribAvgs keeps whatever values the caller passed
                // in.
                for (int i = 0; i < numGrids; i++)
                {
                    double[] tempArr = new double[contribGridRow];
                    for (int j = 0; j < contribGridRow; j++)   //for single contour
                    {
                        tempArr[j] = outFinal[j, i + 2];
                    }
                    contribAvgs[i] = (tempArr.Average());
                }
            }

            //Print a file        
            Outputs Print = new Outputs();
            if (printFlag == 1)
            {
                Print.ContribGrid(outFinal, schedule, geoInd, caseNum, classList); //Printing the result grid for the CPA
            }

            return outFinal;
        }

        /// <summary>
        /// For each contour level, sums popGrid columns 2 and 3 over all points at or above it;
        /// popGrid rows must line up with totalNoise rows.
        /// </summary>
        public double[,] PopulationCounts(double[,] totalNoise, double[] contours, double[,] popGrid)
        {

            double[,] popCounts = new double[contours.GetLength(0), 2];


            for (int i = 0; i < numRows; i++)
            {
                for (int j = 0; j < contours.GetLength(0); j++)
                {
                    // Levels are cumulative: a 67 dB point with contours 55, 60, 65 and 70 is
                    // counted under the first three.
                    if (totalNoise[i, 2] >= contours[j])
                    {
                        popCounts[j, 0] = popCounts[j, 0] + popGrid[i, 2];
                        popCounts[j, 1] = popCounts[j, 1] + popGrid[i, 3];
                    }
                }
            }

            return popCounts;
        }

        //Takes the avg noise per grid and compares to contours to estimate total noise grid
        public double[,] PopulationCentroidCounts(double[,] totalNoise, double[] contours, double[,] popGrid)
        {

            // Interpolates the noise level at each population point from the grid with a bilinear
            // spline and counts it against the contour levels the same way as PopulationCounts.
            double centX, centY, centNoise;

            double[] lat = new double[numRows];
            double[] lon = new double[numRows];
            double[] dbGrid = new double[numRows];

            double[,] popCounts = new double[contours.GetLength(0), 2];

            //  interpolate contour levels
            for (int i = 0; i < totalNoise.GetLength(0); i++)
            {
                lat[i] = totalNoise[i, 0];
                lon[i] = totalNoise[i, 1];
                dbGrid[i] = totalNoise[i, 2];
            }
            // The spline needs each grid axis once, so duplicates are removed; totalNoise rows
            // must be ordered with column 0 varying fastest and must not exceed numRows, the size
            // of these arrays.
            lat = lat.Distinct().ToArray();
            lon = lon.Distinct().ToArray();

            alglib.spline2dinterpolant s;
            alglib.spline2dbuildbilinearv(lat, lat.GetLength(0), lon, lon.GetLength(0), dbGrid, 1, out s);


            for (int j = 0; j < popGrid.GetLength(0); j++)
            {
                centX = popGrid[j, 0];
                centY = popGrid[j, 1];

                // Each population point is looked up at its own coordinates in columns 0 and 1, so
                // popGrid need not match the noise grid's row order.
                centNoise = alglib.spline2dcalc(s, centX, centY);

                for (int k = 0; k < contours.GetLength(0); k++)
                {
                    if (centNoise >= contours[k])
                    {
                        popCounts[k, 0] = popCounts[k, 0] + popGrid[j, 2];
                        popCounts[k, 1] = popCounts[k, 1] + popGrid[j, 3];
                    }
                }
            }
            return popCounts;
        }



    }
}
