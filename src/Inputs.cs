/*
 * Loads comma-separated text files into lists and arrays and reshapes flight schedule tables. The
 * file-reading methods all go through ReadData, which returns one list of trimmed string fields
 * per non-blank line. The lookup, runway, schedule and class readers treat that first row as a
 * header and skip it. ParseFlightSchedule splits a schedule into aircraft names and a numeric
 * table, which RunwayFlightSchedule, AircraftSchedule and AircraftScheduleByRunway then filter and
 * combine by runway or aircraft. Several methods change the process-wide current directory, so
 * relative paths used afterwards depend on where those methods leave it.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;

namespace RANGG_V10
{
    class Inputs
    {
        /// <summary>
        /// Only the parameterless ReadLookup uses these. The (rows, cols, file) and (cols, file)
        /// constructors set both numCols and fileName; the other constructors leave fileName null.
        /// </summary>
        private int numRows;
        private int numCols;
        private string fileName;

        public Inputs(int rows, int cols)
        {
            numRows = rows;
            numCols = cols;
        }

        public Inputs()
        {
            
        }

        public Inputs(int rows, int cols, string file)
        {
            numRows = rows;
            numCols = cols;
            fileName = file;
        }

        public Inputs(int rows)
        {
            numRows = rows;
        }

        public Inputs(int cols, string file)
        {
            numCols = cols;
            fileName = file;
        }

        /// <summary>
        /// Each line is split on commas and each field is trimmed, so "A, 1 ,2" becomes
        /// ["A","1","2"]. Empty or all-whitespace lines are dropped, so row indices count only
        /// non-blank lines. Any exception while opening or reading is caught and reported as a
        /// missing file, and the rows read before it are still returned. A missing file therefore
        /// yields an empty list.
        /// </summary>
        public ArrayList ReadData(string file)
        {
            ArrayList list = new ArrayList();
            try
            {
                using (StreamReader sr = File.OpenText(file))
                {
                    string s = "";
                    while ((s = sr.ReadLine()) != null)
                    {
                        ArrayList list2 = new ArrayList();
                        string[] arr1 = s.Split(',');
                        foreach (string s2 in arr1)
                        {
                            list2.Add(s2.Trim());
                        }
                        if (s.Trim().Length >= 1)
                        {
                            list.Add(list2);
                        }
                        
                    }
                }
            }
            catch
            {
                Console.WriteLine("Filename {0} does not exist", file);
            }
            return list;
        }

        public string[,] ReadLookup(string filename, int column)
        {
            ArrayList lookupTable = ReadData(filename);
            int rows = lookupTable.Count;
            // The column argument is overwritten with the header row's field count, so every data
            // row needs at least that many fields or temp[j] throws. An empty list from ReadData
            // makes lookupTable[0] throw here.
            column = ((ArrayList)lookupTable[0]).Count;
            // Row 0 is the header, so a file with a header and three data lines gives a 3-row
            // array.
            string[,] output = new string[rows - 1, column];
            for (int i = 1; i < rows; i++)
            {
                ArrayList temp = (ArrayList)lookupTable[i];
                for (int j = 0; j < column; j++)
                {
                    output[i - 1, j] = Convert.ToString(temp[j]);
                }
            }
            return output;
        }
        // Reads the lookup file given in the constructor
        public string[,] ReadLookup()
        {
            // Uses the file name and column count stored by the constructor. Fields past numCols
            // are ignored, and a row with fewer fields throws.
            ArrayList lookupTable = ReadData(fileName);
            int rows = lookupTable.Count;
            // If ReadData returned nothing, rows - 1 is -1 and allocating the array throws.
            string[,] output = new string[rows -1, numCols];
            for (int i = 1; i < rows; i++ )
            {   
                ArrayList temp = (ArrayList)lookupTable[i];
                for (int j = 0; j < numCols; j++)
                {
                    output[i - 1, j] = Convert.ToString(temp[j]);
                }
                
            }
            return output;
        }

        /// <summary>
        /// Returns only the first field of each data row, parsed as a double. For example, a header
        /// followed by the lines "3.5,x" and "7" gives {3.5, 7}.
        /// </summary>
        public double[] ReadLookup(string filename)
        {
            ArrayList lookupTable = ReadData(filename);
            int rows = lookupTable.Count;
            double[] output = new double[rows-1];
            for (int i = 1; i < rows; i++)
            { // skips the initial row of titles
                ArrayList temp = (ArrayList)lookupTable[i];
                
                    int j = 0;
                    output[i - 1] = Convert.ToDouble(temp[j]);
                

            }
            return output;
        }

        /// <summary>
        /// The header's field count sets the width, and every data field must parse as a double.
        /// </summary>
        public double[,] ReadRunway(string filename)
        {
            ArrayList lookupTable = ReadData(filename);
            int rows = lookupTable.Count, col;
            ArrayList temp = (ArrayList)lookupTable[0];
            col = temp.Count;

            double[,] output = new double[rows - 1, col];
            for (int i = 1; i < rows; i++)
            { 
                temp = (ArrayList)lookupTable[i];
                for (int j = 0; j < col; j++)
                {
                    output[i - 1, j] = Convert.ToDouble(temp[j]);
                }

            }
            return output;
        }

        // Function for outputting double matrix
        public double[,] ReadLookupDoubleMat(string filename, int column)
        {
            // The caller fixes the width: fields past column are ignored, and a shorter data row
            // throws.
            ArrayList lookupTable = ReadData(filename);
            int rows = lookupTable.Count;
            double[,] output = new double[rows - 1, column];
            for (int i = 1; i < rows; i++)
            {
                ArrayList temp = (ArrayList)lookupTable[i];
                for (int j = 0; j < column; j++)
                {
                    output[i - 1, j] = Convert.ToDouble(temp[j]);
                }
            }
            return output;
        }

        // Function for outputting double matrix 
        public double[,] ReadLookupDoubleMat(string filename)
        {
            ArrayList lookupTable = ReadData(filename);
            int rows = lookupTable.Count;
            int column = ((ArrayList)lookupTable[0]).Count;
            double[,] output = new double[rows - 1, column];
            for (int i = 1; i < rows; i++)
            {
                ArrayList temp = (ArrayList)lookupTable[i];
                for (int j = 0; j < column; j++)
                {
                    output[i - 1, j] = Convert.ToDouble(temp[j]);
                }
            }
            return output;
        }
        // Function for reading flight schedules
        public double[,] ParseFlightSchedule(string file, ref string[] aircraftList)
        {
            // The file is read before the directory change below, so its path resolves against the
            // directory that is current at call time.
            ArrayList lookupTable = ReadData(file);
            
            // Moves the process working directory up two levels, to the parent of the parent. This
            // affects every later relative path in the program.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));

            int rows = lookupTable.Count;
            // A schedule row has seven fields: the aircraft name followed by six numbers. The
            // numbers land in output columns 0 to 5, while the name goes to aircraftList at the
            // same row index.
            int column = 7;
            double[,] output = new double[rows - 1, column - 1];

            // The caller's array reference is replaced, so its previous length does not matter.
            aircraftList = new string[rows - 1];

            for (int i = 1; i < rows; i++)
            {
                ArrayList temp = (ArrayList)lookupTable[i];
                aircraftList[i - 1] = Convert.ToString(temp[0]);
                output[i - 1, 0] = Convert.ToDouble(temp[1]);
                output[i - 1, 1] = Convert.ToDouble(temp[2]);
                output[i - 1, 2] = Convert.ToDouble(temp[3]);
                output[i - 1, 3] = Convert.ToDouble(temp[4]);
                output[i - 1, 4] = Convert.ToDouble(temp[5]);
                output[i - 1, 5] = Convert.ToDouble(temp[6]);

            }
            return output;
        }

        // Function to create schedule for a given runway
        public double[,] RunwayFlightSchedule(double[,] flightSched, ref string[] aircraftListRunway, ref int listStart, string[] aircraftList, int rwyIndex)
        {
            // Packs selected rows at the top of a table as long as the full schedule. A row is
            // kept when column 0 equals rwyIndex and columns 1 to 4 are not all zero. Its columns
            // 1 to 5 become output columns 0 to 4, and its aircraft name goes to the same packed
            // index in aircraftListRunway. Rows after the last match stay all zero.
            // aircraftListRunway is also indexed by schedule row, so it must be at least as long
            // as flightSched.
            int flightSchedRows = flightSched.GetLength(0);
            double[,] output = new double[flightSched.GetLength(0), 5];

            int j = 0;

            for (int i = 0; i < flightSchedRows; i++)
            {
                if (flightSched[i, 0] == rwyIndex)
                {
                    if (flightSched[i, 1] != 0 || flightSched[i, 2] != 0 || flightSched[i, 3] != 0 || flightSched[i, 4] != 0)
                    {
                        aircraftListRunway[j] = aircraftList[i];
                        output[j, 0] = flightSched[i, 1];
                        output[j, 1] = flightSched[i, 2];
                        output[j, 2] = flightSched[i, 3];
                        output[j, 3] = flightSched[i, 4];
                        output[j, 4] = flightSched[i, 5];

                        j = j + 1;
                    }
                    
                }
                if (aircraftListRunway[i] == null && i < 1 + listStart)
                {
                    listStart = listStart + 1;
                }
                
            }
            
            return output;
        }

        public double[,] AircraftSchedule(double[,] flightSched, string aircraft, int runwayTot, double[,] runwayGeo, string[] acList)
        {
            // Collects rows for one aircraft whose column 0 matches column 0 of any of the first
            // runwayTot rows of runwayGeo and whose columns 1 to 4 are not all zero. The result
            // keeps the six-column shape of ParseFlightSchedule output.
            int flightSchedRows = flightSched.GetLength(0);
            double[,] output = new double[flightSchedRows, 6];
            double[,] output2;

            int j = 0;
            for (int i = 0; i < flightSchedRows; i++)
            {
                for (int k = 0; k < runwayTot; k++)
                {
                    int[] compareUniqueOPs = new int[flightSched.GetLength(0)];
                    if (acList[i] == aircraft & flightSched[i, 0] == runwayGeo[k, 0])
                    {
                        if (flightSched[i, 1] != 0 || flightSched[i, 2] != 0 || flightSched[i, 3] != 0 || flightSched[i, 4] != 0)
                        {
                            if (!compareUniqueOPs.Contains((int)flightSched[i, 5]))
                            {
                                compareUniqueOPs[j] = (int)flightSched[i, 5];
                                output[j, 0] = flightSched[i, 0];
                                output[j, 1] = flightSched[i, 1];
                                output[j, 2] = flightSched[i, 2];
                                output[j, 3] = flightSched[i, 3];
                                output[j, 4] = flightSched[i, 4];
                                output[j, 5] = flightSched[i, 5];
                                j = j + 1;
                            }
                            else 
                            {
                                int[] indCombOps = compareUniqueOPs.FindAllIndexof((int)flightSched[i, 5]);
                                output[indCombOps[0], 1] = output[indCombOps[0], 1] + flightSched[i, 1];
                                output[indCombOps[0], 2] = output[indCombOps[0], 2] + flightSched[i, 2];
                                output[indCombOps[0], 3] = output[indCombOps[0], 3] + flightSched[i, 3];
                                output[indCombOps[0], 4] = output[indCombOps[0], 4] + flightSched[i, 4];
                            }
                        }
                    }
                }
            }
            // Array.Copy walks both rectangular arrays in row-major order, so copying j*6 elements
            // moves exactly the first j rows. With j = 2, it copies 12 values into a 2-by-6 array.
            output2 = new double[j, 6];
            Array.Copy(output, output2, j*6);
            return output2;
        }
        // Function for new potential schedule form
        public double[,] AircraftScheduleByRunway(double[,] flightSchedByRunway, string aircraft, int runwayTot, int rwyIndex, double[,] runwayGeo, string[] acListByRunway)
        {
            
            // Expects the five-column per-runway table from RunwayFlightSchedule, where column 4
            // holds the value used for combining, plus its matching aircraft list.
            int flightSchedRows = flightSchedByRunway.GetLength(0);
            double[,] output = new double[flightSchedRows, 5];
            double[,] output2;
            int j = 0;
            // Declared once outside the loop, so recorded values persist across rows. Slot j holds
            // the column 4 value of output row j.
            int[] compareUniqueOPs = new int[flightSchedByRunway.GetLength(0)];
            for (int i = 0; i < flightSchedRows; i++)
            {
                if (acListByRunway[i] == aircraft)
                {
                    if (flightSchedByRunway[i, 1] != 0 || flightSchedByRunway[i, 2] != 0 || flightSchedByRunway[i, 3] != 0 || flightSchedByRunway[i, 4] != 0)
                    {
                        // The first row with a given integer column 4 value claims a new output
                        // row. Later rows with the same value are added into the row found by
                        // FindAllIndexof: columns 0 to 3 are summed, and column 4 keeps the shared
                        // value. For example, rows (1,0,2,0,5) and (3,1,0,0,5) combine into
                        // (4,1,2,0,5).
                        if (!compareUniqueOPs.Contains((int)flightSchedByRunway[i, 4]))
                        {
                            compareUniqueOPs[j] = (int)flightSchedByRunway[i, 4];
                            output[j, 0] = flightSchedByRunway[i, 0];
                            output[j, 1] = flightSchedByRunway[i, 1];
                            output[j, 2] = flightSchedByRunway[i, 2];
                            output[j, 3] = flightSchedByRunway[i, 3];
                            output[j, 4] = flightSchedByRunway[i, 4];
                            j = j + 1;
                        }
                        else
                        {
                            int[] indCombOps = compareUniqueOPs.FindAllIndexof((int)flightSchedByRunway[i, 4]);
                            output[indCombOps[0], 0] = output[indCombOps[0], 0] + flightSchedByRunway[i, 0];
                            output[indCombOps[0], 1] = output[indCombOps[0], 1] + flightSchedByRunway[i, 1];
                            output[indCombOps[0], 2] = output[indCombOps[0], 2] + flightSchedByRunway[i, 2];
                            output[indCombOps[0], 3] = output[indCombOps[0], 3] + flightSchedByRunway[i, 3];
                        }
                    }
                }
            }
            // Uses the same row-major copy as AircraftSchedule: j*5 elements are exactly the first
            // j five-column rows.
            output2 = new double[j, 5];
            Array.Copy(output, output2, j*5);
            
            return output2;
        }
        // Function to read csv grids
        public double[,] ReadACGrids(string acList, int rowNum)
        {
            // Enters the AircraftDBS subfolder of the current directory. The parent step at the
            // end returns to the starting directory.
            Directory.SetCurrentDirectory("AircraftDBS");
            int file_exists = 0;
            ArrayList acGridList = new ArrayList();
            Grids grid = new Grids(rowNum);
            double[,] reportOut = new double[rowNum, 2];
            // The report rows go to Grids.ConvertGridToEnergy. When the file is absent, the
            // zero-filled rowNum-by-2 array is returned after the message.
            if (File.Exists(acList + "_noisereport.csv"))
            {
                acGridList = this.ReadData(acList + "_noisereport.csv");
                reportOut = grid.ConvertGridToEnergy(acGridList);

            }
            else
            {
                Console.WriteLine(acList + "_noisereport.csv does not exist.");
                file_exists = 1;
            }

            // Waits for a key press so the missing-file message is seen before the run continues.
            if (file_exists == 1) Console.ReadKey();
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));
            return reportOut;
        }

        public ArrayList ReadACGridsMaster(string[] acList, int rowNum)
        {
            Directory.SetCurrentDirectory("AircraftDBS");
            int file_exists = 0;
            ArrayList acGridList = new ArrayList();
            Grids grid = new Grids(rowNum);
            ArrayList masterOut = new ArrayList();

            for (int i = 0; i < acList.GetLength(0); i++)
            {
                // A missing report adds no entry, so masterOut has one element per file found. Its
                // indices line up with acList only when every file exists.
                if (File.Exists(acList[i] + "_noisereport.csv"))
                {
                    acGridList = this.ReadData(acList[i] + "_noisereport.csv");
                    masterOut.Add(grid.MasterConvertGridToEnergy(acGridList));
                    acGridList.Clear();
                }
                else
                {
                    Console.WriteLine(acList[i] + "_noisereport.csv does not exist.");
                    file_exists = 1;
                }

                // If any file was missing, a single key-press wait happens after the last
                // aircraft.
                if (file_exists == 1 & i == acList.GetLength(0) - 1) Console.ReadKey();

            }

            Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetCurrentDirectory()));

            return masterOut;
        }

        // Function to read in class definitions for trajectories
        public Hashtable GetClasses(string filename, ref Hashtable SecondHash, ref string[] firstClass, ref string[] secondClass)
        {
            // Reads the class file through a separate Inputs instance and skips the header. Each
            // row maps column 0 to column 1 in the returned table and to column 2 in SecondHash,
            // which must already exist. Hashtable.Add throws on a repeated key, so column 0 values
            // must be unique in the file and absent from SecondHash.
            Hashtable output = new Hashtable();
            Inputs reader = new Inputs();
            ArrayList classData = reader.ReadData(filename);
            ArrayList classRow;
            classRow = (ArrayList)classData[0];

            // The arrays get one slot per data row before filling. Distinct then shrinks them to
            // the distinct names, so rows with classes A, B, A in column 1 leave firstClass with
            // two entries.
            Array.Resize(ref firstClass, classData.Count-1);
            Array.Resize(ref secondClass, classData.Count-1);

            for (int i = 1; i < classData.Count; i++)
            {
                classRow = (ArrayList)classData[i];
                output.Add(classRow[0], classRow[1]);
                firstClass[i-1] = (string)classRow[1];
                SecondHash.Add(classRow[0], classRow[2]);
                secondClass[i-1] = (string)classRow[2];
            }
            firstClass = firstClass.Distinct().ToArray();
            secondClass = secondClass.Distinct().ToArray();
            return output;
        }
    }
}
