/*
 * Runs a batch of noise cases driven by CSV files. It reads settings, the case list and lookups
 * from CONFIG, then for each case reads the runway layout and flight schedule under IN, loads
 * per-aircraft grids and adjusts them by operations. Those grids are combined per runway and into
 * an airport grid, from which it derives contours, shape metrics, class contributions, local point
 * values and population counts. Results for each case are kept in per-case arrays and written
 * under OUT once every case has run. All file access uses relative paths, so each step depends on
 * the current directory having been moved to the right folder by the step before it.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RANGG_V10
{
    /// <summary>
    /// Holds the entry point and the single Run method that drives the batch; it keeps no fields,
    /// so all state lives in Run's locals.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Times the whole batch with wall-clock DateTime values and prints the elapsed TimeSpan.
        /// Run returns the ExitCode setting read from Settings.csv; only when that value is 0 does
        /// Console.Read hold the console open until input arrives, and any other value ends the
        /// program at once.
        /// </summary>
        public static void Main()
        {
            DateTime startTime = DateTime.Now;
            Program p = new Program();
            int error = p.Run();
            DateTime stopTime = DateTime.Now;

            Console.WriteLine("{0}", stopTime.Subtract(startTime));

            if (error == 0) { Console.Read(); }
        }

        /// <summary>
        /// Executes all cases and writes the outputs, returning the integer in row 27 of
        /// Settings.csv. The noise report, settings, contour levels, class lookup, case list and
        /// local points are all read from CONFIG first. Each case then reads its runway, schedule,
        /// aircraft grid and population files from IN.
        /// </summary>
        public int Run()
        {
        #region Setup
            //Setup
            string currentDir = Directory.GetCurrentDirectory() ?? "";
            // These names are combined with the current directory at the moment of use, not with
            // currentDir, so they only resolve correctly while the directory changes below keep
            // their order.
            string subDirG = "RunwayGrids";
            string subDir = "AptGrids";
            string contourdir = "Contours";
            string indir = "IN";
            string outdir = "OUT";
            string confdir = "CONFIG";
            string schedir = "FlightSchedules";
            string rwydir = "RunwayConfigs";

            //Points
            string radialdir = "RadialPoints";

            //Pop
            string popdir = "Populations";

            //Create a directory for the printed outputs
            Directory.CreateDirectory(outdir);
            // Every config file below is opened relative to CONFIG; the move back to the parent
            // happens only after LocalPoints.csv has been read.
            Directory.SetCurrentDirectory(confdir);
            Grids noise = new Grids();
            int AptGridNum = 0;
            // NR is passed unchanged to every RunwayLevelNoise call, and the count set by
            // reference in AptGridNum sizes each airport grid as AptGridNum rows of three columns.
            double[,] NR = noise.CheckNoiseReport("noisetest.csv", ref AptGridNum);

            //The first read should be the settings file, which will then point to all of the rest of the files required to read the other inputs
            Inputs Setting = new Inputs();
            // Each setting is taken from column 1 of a fixed row, so row order in Settings.csv is
            // the contract: row 0 is the runway grid output flag, row 27 the exit code, row 32 the
            // population method. Inserting or removing a row shifts every later setting.
            string[,] Settings = Setting.ReadLookup("Settings.csv", 2);
            // The length of ContourLevels is the level count passed to MetricArrange, so every
            // metric, contour and population output covers the same set of levels.
            double[] ContourLevels = Setting.ReadLookup("ContourLevels.csv");
            //Production
            int RunwayGridOutput = Convert.ToInt16(Settings[0, 1]);
            // Convert.ToInt16 throws on non-numeric text, and these reads sit outside any catch,
            // so a bad setting stops the whole run before any case starts.
            int AirportGridOutput = Convert.ToInt16(Settings[1, 1]);
            int AreaCalc = Convert.ToInt16(Settings[2, 1]);
            int LengthCalc = Convert.ToInt16(Settings[3, 1]);
            int WidthCalc = Convert.ToInt16(Settings[4, 1]);
            int ArcLenCalc = Convert.ToInt16(Settings[5, 1]);
            int PerimeterCalc = Convert.ToInt16(Settings[6, 1]);
            int VerticesCalc = Convert.ToInt16(Settings[7, 1]);
            int DispersionCalc = Convert.ToInt16(Settings[8, 1]);
            int GirthCalc = Convert.ToInt16(Settings[9, 1]);
            int DetourCalc = Convert.ToInt16(Settings[10, 1]);
            // RadialPoints is both a ShapeMetrics flag and the switch for writing radial point
            // files into the RadialPoints folder under OUT.
            int RadialPoints = Convert.ToInt16(Settings[11, 1]);
            int ProximityCalc = Convert.ToInt16(Settings[12, 1]);
            int SpinCalc = Convert.ToInt16(Settings[13, 1]);
            int CohesionCalc = Convert.ToInt16(Settings[14, 1]);
            int DepthCalc = Convert.ToInt16(Settings[15, 1]);
            int ContourPlot = Convert.ToInt16(Settings[16, 1]);
            int method = Convert.ToInt16(Settings[17, 1]);
            int MirrorGrid = Convert.ToInt16(Settings[18, 1]);
            int Rounding = Convert.ToInt16(Settings[19, 1]);
            int Metric = Convert.ToInt16(Settings[20, 1]);
            int PowerBased = Convert.ToInt16(Settings[21, 1]);
            int UtilizationBased = Convert.ToInt16(Settings[22, 1]);
            // RunwayMethod picks how aircraft grids are read: 1 caches them across cases and
            // classes, 2 reloads them per runway from a runway-filtered schedule, and any other
            // value reads each grid from file without caching.
            int RunwayMethod = Convert.ToInt16(Settings[23, 1]);
            int LocalPointMethod = Convert.ToInt16(Settings[24, 1]);
            int ACOps = Convert.ToInt16(Settings[25, 1]);
            // EAP picks the class mapping used everywhere below: 0 pairs ACClasser with out_names,
            // 1 pairs ACClasserEAP with out_namesEAP.
            int EAP = Convert.ToInt16(Settings[26, 1]);
            int ExitCode = Convert.ToInt16(Settings[27, 1]);
            int ContribOutput = Convert.ToInt16(Settings[28, 1]);
            int ScoreOutput = Convert.ToInt16(Settings[29, 1]);
            int ContourOutput = Convert.ToInt16(Settings[30, 1]);
            // PopType chooses the population source (1 grid file, 2 centroid file, 3 both) and
            // PopMethod the counting (0 grid-based through Grids, 1 polygon-based through
            // ContourPopCalc).
            int PopType = Convert.ToInt16(Settings[31, 1]);
            int PopMethod = Convert.ToInt16(Settings[32, 1]);

            // Aircraft-to-class maps keyed by aircraft name with class names read back as strings;
            // they and the 1000-slot name arrays stay empty when ACOps is not 1.
            Hashtable ACClasser = new Hashtable();
            Hashtable ACClasserEAP = new Hashtable();
            string[] out_names = new string[1000];
            string[] out_namesEAP = new string[1000];

            //Assigns aircraft to classes based off the lookup file
            if (ACOps == 1) 
            {
                // GetClasses returns the standard map and fills the EAP map and both class name
                // arrays by reference.
                ACClasser = Setting.GetClasses("ACClass.csv", ref ACClasserEAP, ref out_names, ref out_namesEAP);
            }
            // Array.Sort orders null entries before every string, so unused slots collect at the
            // front. ContribSum rows follow this sorted order, because rows are later found with
            // Array.IndexOf on the same arrays.
            Array.Sort(out_namesEAP);
            Array.Sort(out_names);
        #endregion

        #region Setup 

            //This reads in the file we are going to use for our grid calculations
            String[,] inputs = Setting.ReadLookup("CaseList.csv", 4); 
            // CaseList.csv supplies one row per case: column 0 is the case label, column 1 the
            // flight schedule suffix, column 2 the runway suffix and column 3 the population
            // suffix. For example, a row A, S1, R2, P3 reads FlightSchedule_S1.csv, Runway_R2.csv
            // and Population_Grid_P3.csv.
            int cases = inputs.GetLength(0);
            String[,] LocalPoints = new String[1, 1];
            String[,] LocalPointsOut = new String[1, 1];

            if (LocalPointMethod == 1) 
            {
                LocalPoints = Setting.ReadLookup("LocalPoints.csv", 1);
                // One row per case, with the case label in column 0 followed by one column per
                // local point.
                LocalPointsOut = new String[cases, LocalPoints.GetLength(0) + 1];
            }

            Outputs outfile = new Outputs();

            // Per-case result arrays indexed by case number; a case that fails before its results
            // are stored leaves its slots null, and the arrays go whole to the writers after the
            // loop.
            double[][][,] OutCoord = new double[cases * ContourLevels.GetLength(0)][][,];
            double[][] OutArea = new double[cases][];
            double[][] OutWidth = new double[cases][];
            double[][] OutLength = new double[cases][];
            double[][] OutArcLen = new double[cases][];
            double[][] OutPAI = new double[cases][];
            int[][] OutVertices = new int[cases][];
            double[][] OutDispersionIndex = new double[cases][];
            double[][] OutGirthIndex = new double[cases][];
            double[][] OutDetourIndex = new double[cases][];
            double[][] OutProximityIndex = new double[cases][];
            double[][] OutSpinIndex = new double[cases][];
            double[][] OutCohesionIndex = new double[cases][];
            double[][] OutDepthIndex = new double[cases][];

            // ContribSum is indexed [class, case]; the default ten rows are replaced below by one
            // row per entry of the selected class name array.
            double[,] ContribSum = new double[10, cases];

            // OutPop receives single-source population results, while OutPopB and OutPopC hold the
            // grid and centroid layers when both sources are requested.
            double[][,] OutPop = new double[cases][,]; 
            double[][,] OutPopB = new double[cases][,]; 
            double[][,] OutPopC = new double[cases][,]; 

            //For our contributions code we require additional variables, which are set up here
            //Matrices are indexed from 0
            if (EAP == 0)
            {
                ContribSum = new double[out_names.GetLength(0), cases];
            }
            else if (EAP == 1)
            {
                ContribSum = new double[out_namesEAP.GetLength(0), cases];
            }

            //Move back out of our config directory for easier addressability in the following code
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
        #endregion

        #region Matrix Read In & Preperation
            //A schedule denotes multiple operations at all airports in a case
            ArrayList ACGrids = new ArrayList();
            // ACGrids and ACGridNames live outside the case loop and must stay aligned: the
            // position of a name in ACGridNames is the position of its loaded grid in ACGrids.
            // Under RunwayMethod 1 they form a cache reused across cases and classes.
            ArrayList ACGridNames = new ArrayList();

            for (int c = 0; c < cases; c++)
            { 
                Console.WriteLine("Starting Case {0}", inputs[c, 0]);

                DateTime start = DateTime.Now;

                try
                {
                    //Draw the all site runway information
                    Directory.SetCurrentDirectory(indir + "\\" + rwydir);
                    // The runway file is read from the RunwayConfigs folder inside IN; the row
                    // count of IterRWY becomes Gnr, which sizes the per-runway arrays and bounds
                    // the runway loop of method 2.
                    double[,] IterRWY = Setting.ReadRunway("Runway_" + inputs[c, 2] + ".csv");

                    //Matrix Initalizers
                    double[,] AptGrid = new double[AptGridNum, 3];
                    int Gnr = IterRWY.GetLength(0);
                    double[][,] AppDepDistOut = new double[Gnr][,];
                    Grids NoiseInit = new Grids(AptGridNum);
                    double[][,] AppDepDistOut2;
                    double[][,] OperationsAdjustmentFinal = new double[Gnr][,];

                    //Bring in our operations schedule
                    Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
                    // From the RunwayConfigs folder the code climbs to IN and enters
                    // FlightSchedules, and the rest of the case runs relative to that folder
                    // except where a block moves away and climbs back.
                    Directory.SetCurrentDirectory(schedir);

                    // Receives the aircraft names from ParseFlightSchedule; slots it does not fill
                    // stay null, and Distinct keeps one null among the unique names in that case.
                    string[] AircraftRead = new string[5000];

                    //This reads in the timestep and the tracks for each operation
                    double[,] FlightSchedule = Setting.ParseFlightSchedule("FlightSchedule_" + inputs[c, 1] + ".csv", ref AircraftRead);

                    //Take out redundant entries
                    string[] AircraftReadUnique = AircraftRead.Distinct().ToArray();

                    // These defaults give out_namesEAP_unique one element, so the class loop below
                    // runs exactly once when ACOps is not 1.
                    int[] AircraftIndex = new int[1];
                    string[] FSNames = new string[1];
                    string[] out_namesEAP_unique = new string[1];
                    double[][,] AptsGridRWYOut = new double[1][,]; //The option of outputting one grid per class of aircraft

                    if (ACOps == 1)
                    {
        #region Class tags per aircraft
                        // FSNames holds the class of each distinct aircraft, and its distinct
                        // values become the class passes below, each with its own slot in
                        // AptsGridRWYOut. For example, aircraft X, Y and Z in classes H, H and L
                        // give two passes, H then L, in first-seen order.
                        FSNames = new string[AircraftReadUnique.GetLength(0)];
                        if (EAP == 0)
                        {
                            for (int f = 0; f < AircraftReadUnique.GetLength(0); f++)
                            {
                                FSNames[f] = (string)ACClasser[AircraftReadUnique[f]];
                            }
                        }
                        else if (EAP == 1)
                        {
                            for (int f = 0; f < AircraftReadUnique.GetLength(0); f++)
                            {
                                FSNames[f] = (string)ACClasserEAP[AircraftReadUnique[f]];
                            }
                        }
                        out_namesEAP_unique = FSNames.Distinct().ToArray();
                        AptsGridRWYOut = new double[out_namesEAP_unique.GetLength(0)][,];
        #endregion
                    }

                    // Power- or utilization-based output accumulates every operation into one
                    // grid, so Gnr drops to 1, and the split across runways is handled later by
                    // AppDepDistribution or UtilDistribution.
                    if (UtilizationBased == 1 || PowerBased == 1)
                    {
                        AppDepDistOut2 = new double[Gnr][,];
                        Gnr = 1;
                    }

                    // One pass per aircraft class, or a single pass without classes.
                    // AptsGridRWYBack is recreated on each pass, so the operations of one class
                    // never build into another's grid.
                    for (int k = 0; k < out_namesEAP_unique.GetLength(0); k++)
                    {
                        double[][,] AptsGridRWYBack = new double[Gnr][,];

                        if (RunwayMethod == 1)
                        { //This is where the aircraft are tabulated and the FlightSchedule is run
                            AircraftIndex = new int[AircraftReadUnique.GetLength(0)];
                            string[] AC_RUNWAY = new string[5000];
                            int z = 0;
                            for (int j = 0; j < AircraftReadUnique.GetLength(0); j++)
                            {
                                string nm = AircraftReadUnique[j];
                                Console.WriteLine(nm);
                                string nm2 = AircraftReadUnique[j];

                                // With classes, nm is the class of this pass and nm2 the
                                // aircraft's class, so only that class's aircraft pass the test
                                // below; without classes both hold the aircraft name, so every
                                // aircraft passes.
                                if (ACOps == 1)
                                {
                                    nm = out_namesEAP_unique[k];
                                    if (EAP == 0)
                                    {
                                        nm2 = (string)ACClasser[AircraftReadUnique[j]];
                                    }
                                    else if (EAP == 1)
                                    {
                                        nm2 = (string)ACClasserEAP[AircraftReadUnique[j]];
                                    }
                                }

                                if (nm2 == nm) 
                                {
                                    // A grid already in the cache is reused by position; otherwise
                                    // the name is appended first, so IndexOf returns the slot the
                                    // grid is about to fill.
                                    if (ACGridNames.Contains(AircraftReadUnique[j]))
                                    {
                                        AircraftIndex[j] = ACGridNames.IndexOf(AircraftReadUnique[j]);
                                    }
                                    else
                                    {
                                        ACGridNames.Add(AircraftReadUnique[j]);
                                        AircraftIndex[j] = ACGridNames.IndexOf(AircraftReadUnique[j]);

                                        AC_RUNWAY[z] = AircraftReadUnique[j];
                                        // Shrinking to length 1 keeps only slot z, which is always
                                        // 0 here, so ReadACGridsMaster gets a one-name array
                                        // holding just this aircraft.
                                        Array.Resize(ref AC_RUNWAY, 1);

                                        // MemoryFailPoint(17) checks that about 17 megabytes can
                                        // be allocated and throws InsufficientMemoryException if
                                        // not; the loop prints the message and repeats the read
                                        // until the check passes.
                                        while (true)
                                        {
                                            try
                                            {
                                                using (new System.Runtime.MemoryFailPoint(17))
                                                    ACGrids.AddRange(Setting.ReadACGridsMaster(AC_RUNWAY, AptGridNum));
                                                break;
                                            }
                                            catch (System.InsufficientMemoryException er1)
                                            {
                                                Console.WriteLine(er1.Message);
                                                ACGrids.RemoveAt(ACGrids.Count - 1);
                                                ACGridNames.RemoveAt(ACGridNames.Count - 2);
                                                AircraftIndex[j] = AircraftIndex[j] - 1;
                                                Array.Copy(AircraftIndex, 0, AircraftIndex, 0, AircraftIndex.GetLength(0) - 1);
                                            }
                                        }
                                    }
        #region AC Operations Adjustment
                                    // AptsGridRWYBack is passed in and reassigned from the result,
                                    // so each matching aircraft works on the grids left by the
                                    // previous one.
                                    AptsGridRWYBack = NoiseInit.OperationsAdjustment((ArrayList)ACGrids[AircraftIndex[j]], FlightSchedule, AircraftReadUnique[j], Gnr, IterRWY, AptsGridRWYBack, AircraftRead); 
        #endregion
                                }
                            }
                        }
                        else if (RunwayMethod == 2)
                        {
                            // Each runway gets its own pass: RunwayFlightSchedule narrows the
                            // schedule to runway r and lists its aircraft in RW_AC, which is then
                            // cleared of nulls and duplicates.
                            for (int r = 0; r < Gnr; r++)
                            {
                                string[] RW_AC = new string[AircraftRead.GetLength(0)];
                                int w = 0;

                                double[,] FSA = Setting.RunwayFlightSchedule(FlightSchedule, ref RW_AC, ref w, AircraftRead, r);
                                string[] RW_ACUnique = RW_AC.Where(a => a != null).Distinct().ToArray();

                                // AircraftIndex is rebuilt for each runway to match RW_ACUnique,
                                // and class filtering and grid caching follow the same rules as
                                // RunwayMethod 1.
                                AircraftIndex = new int[RW_ACUnique.GetLength(0)];
                                string[] AC_RUNWAY = new string[5000];
                                int z = 0;
                                for (int j = 0; j < RW_ACUnique.GetLength(0); j++)
                                {
                                    string nm = RW_ACUnique[j];
                                    string nm2 = RW_ACUnique[j];

                                    if (ACOps == 1)
                                    {
                                        nm = out_namesEAP_unique[k];
                                        if (EAP == 0)
                                        {
                                            nm2 = (string)ACClasser[RW_ACUnique[j]];
                                        }
                                        else if (EAP == 1)
                                        {
                                            nm2 = (string)ACClasserEAP[RW_ACUnique[j]];
                                        }
                                    }

                                    if (nm2 == nm)
                                    {
                                        if (ACGridNames.Contains(RW_ACUnique[j]))
                                        {
                                            AircraftIndex[j] = ACGridNames.IndexOf(RW_ACUnique[j]);
                                        }
                                        else
                                        {
                                            ACGridNames.Add(RW_ACUnique[j]);
                                            AircraftIndex[j] = ACGridNames.IndexOf(RW_ACUnique[j]);
                                            
                                            AC_RUNWAY[z] = RW_ACUnique[j];
                                            Array.Resize(ref AC_RUNWAY, 1);

                                            while (true)
                                            {
                                                try
                                                {
                                                    using (new System.Runtime.MemoryFailPoint(17))
                                                        ACGrids.AddRange(Setting.ReadACGridsMaster(AC_RUNWAY, AptGridNum));
                                                    break;
                                                }
                                                catch (System.InsufficientMemoryException er1)
                                                {
                                                    Console.WriteLine(er1.Message);
                                                    ACGrids.RemoveAt(ACGrids.Count - 1);
                                                    ACGridNames.RemoveAt(ACGridNames.Count - 2);
                                                    AircraftIndex[j] = AircraftIndex[j] - 1;
                                                    Array.Copy(AircraftIndex, 0, AircraftIndex, 0, AircraftIndex.GetLength(0) - 1);
                                                }
                                            }
                                        }
                                        // Unlike method 1, this passes the runway-filtered
                                        // schedule FSA, its name list RW_AC and the runway index
                                        // r.
                                        AptsGridRWYBack = NoiseInit.OperationsAdjustmentByRunway((ArrayList)ACGrids[AircraftIndex[j]], FSA, RW_ACUnique[j], Gnr, r, IterRWY, AptsGridRWYBack, RW_AC);
                                    }
                                }
                                // The cache is emptied after each runway, so AircraftIndex values
                                // never outlive the runway they were built for and grids are read
                                // again for the next runway or case.
                                ACGrids.RemoveRange(0, ACGrids.Count);
                                ACGridNames.RemoveRange(0, ACGridNames.Count);
                            }
                        }
                        else
                        {
                            // Without a cache, every matching aircraft grid is read from file on
                            // every class pass of every case.
                            for (int j = 0; j < AircraftReadUnique.GetLength(0); j++)
                            {
                                string nm = AircraftReadUnique[j];
                                string nm2 = AircraftReadUnique[j];

                                if (ACOps == 1)
                                {
                                    nm = out_namesEAP_unique[k];
                                    if (EAP == 0)
                                    {
                                        nm2 = (string)ACClasser[AircraftReadUnique[j]];
                                    }
                                    else if (EAP == 1)
                                    {
                                        nm2 = (string)ACClasserEAP[AircraftReadUnique[j]];
                                    }
                                }

                                if (nm2 == nm)
                                {
                                    double[,] AC_Grid = Setting.ReadACGrids(AircraftReadUnique[j], AptGridNum);
                                    AptsGridRWYBack = NoiseInit.OperationsAdjustment(AC_Grid, FlightSchedule, AircraftReadUnique[j], Gnr, IterRWY, AptsGridRWYBack, AircraftRead);
                                }
                            }
                        }

                        // PowerBased is checked first, so it wins when both flags are set. Each of
                        // the three paths ends with OperationsAdjustmentFinal holding runway-level
                        // noise and AppDepDistOut its interpolation through RwyGridInterp.
                        if (PowerBased == 1)
                        {
        #region Two part Power-Share Based Grid Output
                            while (true)
                            {
                                try
                                {
                                    using (new System.Runtime.MemoryFailPoint(17))
                                    {
                                        // Only slot 0 exists because Gnr was set to 1, and that
                                        // single accumulated grid is passed with the runway table
                                        // to AppDepDistribution before the runway-level noise
                                        // step.
                                        AppDepDistOut2 = NoiseInit.AppDepDistribution(AptsGridRWYBack[0], IterRWY);
                                        OperationsAdjustmentFinal = NoiseInit.RunwayLevelNoise(AppDepDistOut2, Metric, Rounding, NR, MirrorGrid);
                                    }
                                    break;
                                }
                                catch (System.InsufficientMemoryException er2)
                                {
                                    Console.WriteLine(er2.Message);
                                    ACGridNames.RemoveAt(ACGridNames.Count - 1);
                                    ACGrids.RemoveAt(ACGrids.Count - 1);
                                    Array.Copy(AircraftIndex, 0, AircraftIndex, 0, AircraftIndex.GetLength(0) - 1);
                                }
                            }
                            // Moves into OUT and its RunwayGrids folder relative to the current
                            // directory, writes the runway grids named from the schedule and
                            // runway suffixes, then climbs two levels back to the starting folder.
                            if (RunwayGridOutput == 1)
                            {
                                Directory.SetCurrentDirectory(outdir);
                                Directory.CreateDirectory(subDirG);
                                Directory.SetCurrentDirectory(subDirG);
                                outfile.RunwayGrids(OperationsAdjustmentFinal, IterRWY, inputs[c, 1], inputs[c, 2]);
                                Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
                                Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
                            }

                            AppDepDistOut = NoiseInit.RwyGridInterp(OperationsAdjustmentFinal, IterRWY);
        #endregion
                        }
                        else if (UtilizationBased == 1)
                        {
        #region Two part Utilization Based Grid Output
                            while (true)
                            {
                                try
                                {
                                    using (new System.Runtime.MemoryFailPoint(17))
                                    {
                                        // Same flow as the power-share path, with UtilDistribution
                                        // in place of AppDepDistribution.
                                        AppDepDistOut2 = NoiseInit.UtilDistribution(AptsGridRWYBack[0], IterRWY);
                                        OperationsAdjustmentFinal = NoiseInit.RunwayLevelNoise(AppDepDistOut2, Metric, Rounding, NR, MirrorGrid);
                                    }
                                    break;
                                }
                                catch (System.InsufficientMemoryException er3)
                                {
                                    Console.WriteLine(er3.Message);
                                    ACGridNames.RemoveAt(ACGridNames.Count - 1);
                                    ACGrids.RemoveAt(ACGrids.Count - 1);
                                    Array.Copy(AircraftIndex, 0, AircraftIndex, 0, AircraftIndex.GetLength(0) - 1);
                                }
                            }
                            if (RunwayGridOutput == 1)
                            {
                                Directory.SetCurrentDirectory(outdir);
                                Directory.CreateDirectory(subDirG);
                                Directory.SetCurrentDirectory(subDirG);
                                outfile.RunwayGrids(OperationsAdjustmentFinal, IterRWY, inputs[c, 1], inputs[c, 2]);
                                Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
                                Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
                            }

                            AppDepDistOut = NoiseInit.RwyGridInterp(OperationsAdjustmentFinal, IterRWY);
        #endregion
                        }
                        else
                        {
                            // Default path: the per-runway grids go straight to RunwayLevelNoise
                            // with no redistribution step.
                            while (true)
                            {
                                try
                                {
                                    using (new System.Runtime.MemoryFailPoint(17))
                                        OperationsAdjustmentFinal = NoiseInit.RunwayLevelNoise(AptsGridRWYBack, Metric, Rounding, NR, MirrorGrid);
                                    break;
                                }
                                catch (System.InsufficientMemoryException er4)
                                {
                                    Console.WriteLine(er4.Message);
                                    ACGridNames.RemoveAt(ACGridNames.Count - 1);
                                    ACGrids.RemoveAt(ACGrids.Count - 1);
                                    Array.Copy(AircraftIndex, 0, AircraftIndex, 0, AircraftIndex.GetLength(0) - 1);
                                }
                            }
                            if (RunwayGridOutput == 1)
                            {
                                Directory.SetCurrentDirectory(outdir);
                                Directory.CreateDirectory(subDirG);
                                Directory.SetCurrentDirectory(subDirG);
                                outfile.RunwayGrids(OperationsAdjustmentFinal, IterRWY, inputs[c, 1], inputs[c, 2]);
                                Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
                                Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
                            }

                            AppDepDistOut = NoiseInit.RwyGridInterp(OperationsAdjustmentFinal, IterRWY);
                        }

                        //The final grid output
                        Grids g2 = new Grids();

                        // With classes, each pass stores its airport grid in its class slot;
                        // without classes the single pass writes AptGrid directly.
                        if (ACOps == 1)
                        {
                            AptsGridRWYOut[k] = g2.AptGridSum(AppDepDistOut, AirportGridOutput, subDir, inputs[c, 1], inputs[c, 2], inputs[c, 0]);
                        }
                        else
                        {
                            AptGrid = g2.AptGridSum(AppDepDistOut, AirportGridOutput, subDir, inputs[c, 1], inputs[c, 2], inputs[c, 0]);
                        }
                    }

                    // g3 is sized from the AptGrid row count, three columns and the number of
                    // class grids; it sums the class grids and also serves the population counts
                    // below.
                    Grids g3 = new Grids(AptGrid.GetLength(0), 3, AptsGridRWYOut.GetLength(0)); //This is grid for a final sum
                    double[] ContribSumInterim = new double[AptsGridRWYOut.GetLength(0)];
                    
                    if (ACOps == 1)
                    {
        #region Aircraft Contribution Writeout
                        // The airport total is the sum of all class grids, and ClassContributions
                        // then fills ContribSumInterim with one value per class in
                        // out_namesEAP_unique order.
                        AptGrid = g3.AptGridSum(AptsGridRWYOut, AirportGridOutput, subDir, inputs[c, 1], inputs[c, 2], inputs[c, 0]);
                        g3.numRows = AptGrid.GetLength(0);
                        g3.ClassContributions(AptsGridRWYOut, AptGrid, inputs[c, 0], inputs[c, 1], inputs[c, 2], out_namesEAP_unique, ContribOutput, ScoreOutput, ref ContribSumInterim);
                        string[] classNames = new string[10];
                        if (EAP == 0)
                        {   //This denotes separate contributions
                            classNames = out_names;
                        }
                        else if (EAP == 1)
                        {   //This denotes separate contributions
                            classNames = out_namesEAP;
                        }
                        // Each class value is stored at the row of its name in the sorted class
                        // name array, so ContribSum lines up with the names later given to
                        // ContribAverage. An unknown name makes IndexOf return -1, the write
                        // throws, and the case ends through the catch.
                        for (int y = 0; y < out_namesEAP_unique.GetLength(0); y++)
                        {
                            var x = Array.IndexOf(classNames, out_namesEAP_unique[y]);
                            ContribSum[x, c] = ContribSumInterim[y];
                        }
        #endregion
                    }

                    if (LocalPointMethod == 1)
                    {
#region Local Points get stored as their own bit.
                        LocalPointsOut[c, 0] = inputs[c, 0];

                        for (int g = 0; g < LocalPoints.GetLength(0); g++)
                        {
                            // Each local point row holds a row index into AptGrid, and the value
                            // in column 2 of that row is stored as text. For example, a first
                            // local point of 57 puts AptGrid[57, 2] into column 1.
                            LocalPointsOut[c, g + 1] = Convert.ToString(AptGrid[Convert.ToInt32(LocalPoints[g, 0]), 2]);
                        }
#endregion
                    }

                    Contours ctr = new Contours();
                    // The case index c, as text, is passed as an identifier; the returned
                    // polylines feed both the shape metrics and the polygon-based population
                    // counts.
                    List<wContour.PolyLine> contourLines = ctr.ContourPrep(AptGrid, ContourLevels, contourdir, Convert.ToString(c), IterRWY, ContourPlot, inputs, ContourOutput);
#region Metrics
                    ShapeMetrics sm1 = new ShapeMetrics(AreaCalc, LengthCalc, WidthCalc, ArcLenCalc, PerimeterCalc, VerticesCalc, DispersionCalc, GirthCalc, DetourCalc, RadialPoints, ProximityCalc, SpinCalc, CohesionCalc, DepthCalc, inputs[c, 1]);
    #region Airport Geometry Inputs for Shape Indexing
                    sm1.airportGeometry = IterRWY;
    #endregion
                    try
                    {
                        // Exceptions from MetricArrange are swallowed so population counts and
                        // timing still run; the fields copied below then hold whatever sm1 has at
                        // that point.
                        sm1.MetricArrange(AptGrid, contourLines, ContourLevels.GetLength(0), ContourLevels);
                    }
                    catch
                    {
                    }

                    // Results go into slot c of each array, the same index as the case's row in
                    // CaseList.csv.
                    OutArea[c] = sm1.area;
                    OutWidth[c] = sm1.width;
                    OutLength[c] = sm1.length;
                    OutCoord[c] = sm1.radialPoints;
                    OutArcLen[c] = sm1.arcLength;
                    OutPAI[c] = sm1.perimeterIndex;
                    OutVertices[c] = sm1.vertices;
                    OutDispersionIndex[c] = sm1.dispersionIndex;
                    OutGirthIndex[c] = sm1.girthIndex;
                    OutDetourIndex[c] = sm1.detourIndex;
                    OutProximityIndex[c] = sm1.proximityIndex;
                    OutSpinIndex[c] = sm1.spinIndex;
                    OutCohesionIndex[c] = sm1.cohesionIndex;
                    OutDepthIndex[c] = sm1.depthIndex;

#endregion
                    // Each population block enters the Populations folder inside IN relative to
                    // the current directory and climbs two levels when done; inputs[c, 3] selects
                    // the file suffix.
                    if (PopType == 1)
                    {
                        Directory.SetCurrentDirectory(indir + "\\" + popdir);
                        double[,] Pop_Data = Setting.ReadLookupDoubleMat("Population_Grid_" + inputs[c, 3] + ".csv");
                        if (PopMethod == 0)
                        {
                            OutPop[c] = g3.PopulationCounts(AptGrid, ContourLevels, Pop_Data);
                        }
                        else if (PopMethod == 1)
                        {
                            OutPop[c] = ctr.ContourPopCalc(Pop_Data, contourLines);
                        }

                        Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
                        Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
                    }
                    if (PopType == 2)
                    {
                        Directory.SetCurrentDirectory(indir + "\\" + popdir);
                        double[,] Pop_Data = Setting.ReadLookupDoubleMat("Population_Centroid_" + inputs[c, 3] + ".csv");
                        if (PopMethod == 0)
                        {
                            OutPop[c] = g3.PopulationCentroidCounts(AptGrid, ContourLevels, Pop_Data);
                        }
                        else if (PopMethod == 1)
                        {
                            OutPop[c] = ctr.ContourPopCalc(Pop_Data, contourLines);
                        }

                        Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
                        Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
                    }
                    if (PopType == 3)
                    {
                        Directory.SetCurrentDirectory(indir + "\\" + popdir);
                        double[,] Pop_Data = Setting.ReadLookupDoubleMat("Population_Centroid_" + inputs[c, 3] + ".csv");
                        double[,] Pop_Data2 = Setting.ReadLookupDoubleMat("Population_Grid_" + inputs[c, 3] + ".csv");
                        //Two methods - one call for each type of population counting structure
                        if (PopMethod == 0)
                        {
                            OutPopC[c] = g3.PopulationCentroidCounts(AptGrid, ContourLevels, Pop_Data);
                            OutPopB[c] = g3.PopulationCounts(AptGrid, ContourLevels, Pop_Data2);
                        }
                        else if (PopMethod == 1)
                        {
                            OutPopB[c] = ctr.ContourPopCalc(Pop_Data2, contourLines);
                            // With polygon counting the centroid result is also kept in OutPop[c].
                            OutPopC[c] = OutPop[c] = ctr.ContourPopCalc(Pop_Data, contourLines);
                        }

                        Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
                        Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
                    }

                    DateTime stop = DateTime.Now;
                    Console.WriteLine("{0}", stop.Subtract(start));
                }
                catch
                {
                    // The message shows the case index rather than its label. Restoring the start
                    // directory lets the next case build its relative paths from the top again,
                    // whatever folder the failure left behind.
                    Console.WriteLine("Case {0} failed, continuing onto next case", c);
                    Directory.SetCurrentDirectory(currentDir);
                }
            }

        #endregion

        #region Matrix Write-Out
            // OUT is entered relative to the directory the loop finished in. Each writer below
            // runs only when at least one of its flags is 1, with the comparisons joined by the
            // non-short-circuit | operator.
            Directory.SetCurrentDirectory(outdir);
            if (AreaCalc == 1 | WidthCalc == 1 | LengthCalc == 1)
            {
                outfile.WriteArea(OutArea, OutLength, OutWidth, ContourLevels, cases, inputs);
            }

            if (ArcLenCalc == 1 | PerimeterCalc == 1 | VerticesCalc == 1 | DispersionCalc == 1 | GirthCalc == 1 | DetourCalc == 1 | ProximityCalc == 1 | SpinCalc == 1 | CohesionCalc == 1 | DepthCalc == 1)
            {
                outfile.WriteGeoMetrics(OutArcLen, OutPAI, OutVertices, OutDispersionIndex, OutGirthIndex, OutDetourIndex, OutProximityIndex, OutSpinIndex, OutCohesionIndex, OutDepthIndex, ContourLevels, cases, inputs);
            }

            // Radial point files go into their own folder inside OUT, and the code climbs back to
            // OUT afterwards.
            if (RadialPoints == 1)
            {
                Directory.CreateDirectory(radialdir);
                Directory.SetCurrentDirectory(radialdir);
                outfile.WriteRadialPoints(OutCoord, cases, ContourLevels, inputs);
                Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
            }

            // The name array passed must be the one the ContribSum rows were indexed by, so the
            // EAP choice here mirrors the one made in setup.
            if (ACOps == 1)
            {
                if (EAP == 0)
                {
                    outfile.ContribAverage(ContribSum, out_names);
                }
                else if (EAP == 1)
                {
                    outfile.ContribAverage(ContribSum, out_namesEAP);
                }
            }

            if (LocalPointMethod == 1)
            {
                outfile.WritePoints(LocalPointsOut);
            }

            // PopType 1 and 2 both write OutPop, since each fills that same array from a single
            // source.
            if (PopType == 1)
            {
                outfile.WritePop(OutPop, ContourLevels, cases, inputs);
            }
            if (PopType == 2)
            {
                outfile.WritePop(OutPop, ContourLevels, cases, inputs);
            }
            if (PopType == 3)
            {
#region Two lines since we have written readout functionality for two layers simultaneously
                   // The trailing 1 and 2 tell the two layers apart: grid-based OutPopB and
                   // centroid-based OutPopC.
                   outfile.WritePop(OutPopB, ContourLevels, cases, inputs, 1); 
                   outfile.WritePop(OutPopC, ContourLevels, cases, inputs, 2);  
#endregion
            }

#endregion

            // Climbs back out of OUT before returning the configured exit code to Main.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
            return ExitCode;
        }
    }
}
