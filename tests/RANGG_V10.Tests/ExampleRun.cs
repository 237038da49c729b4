using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RANGG_V10.Tests
{
    // A fresh copy of example/ in which the program runs: a test changes its files first, then reads what it wrote under OUT/
    class ExampleRun
    {
        public readonly string Dir;
        public string Printed;

        public ExampleRun()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries to the nearest folder that holds example/CONFIG.
            while (!Directory.Exists(Path.Combine(root, "example", "CONFIG")))
                root = Path.GetDirectoryName(root);
            string example = Path.Combine(root, "example");
            // A new folder per run, so runs never see each other's inputs or outputs.
            Dir = Path.Combine(Path.GetTempPath(), "RANGG_V10_" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(example, "*.csv", SearchOption.AllDirectories))
            {
                string copy = Dir + file.Substring(example.Length);
                // Files already under OUT are left out, so every output a test reads was written
                // by its own run.
                if (copy.StartsWith(Path.Combine(Dir, "OUT")))
                    continue;
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        }

        // Sets row N of Settings.csv, counted from 0 after the header, as Program reads it
        public ExampleRun Setting(int row, int value)
        {
            string[] lines = File.ReadAllLines(Path.Combine(Dir, "CONFIG", "Settings.csv"));
            // Keeps the name in the first cell and replaces only the value; row + 1 steps over the
            // header.
            lines[row + 1] = lines[row + 1].Split(',')[0] + "," + value;
            return Write("CONFIG/Settings.csv", lines);
        }

        public ExampleRun Write(string file, params string[] lines)
        {
            File.WriteAllLines(Path.Combine(Dir, file), lines);
            return this;
        }

        public ExampleRun Run()
        {
            string before = Directory.GetCurrentDirectory();
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            // The current directory and Console.Out belong to the whole process, which is why the
            // assembly turns off parallel tests; both are restored even when Run throws.
            try
            {
                // Program's files are looked up from the current directory, so this points it at
                // the copy.
                Directory.SetCurrentDirectory(Dir);
                Console.SetOut(printed);
                new Program().Run();
            }
            finally
            {
                Console.SetOut(console);
                Directory.SetCurrentDirectory(before);
            }
            Printed = printed.ToString();
            return this;
        }

        // The rows of a CSV file below Dir, header included, each cell trimmed; a trailing comma leaves no empty cell
        public string[][] Csv(string file)
        {
            // TrimEnd drops every trailing comma, not just one.
            return File.ReadAllLines(Path.Combine(Dir, file)).Select(l => l.TrimEnd(',').Split(',').Select(c => c.Trim()).ToArray()).ToArray();
        }

        // The numbers of one row of an output file, after its first cell
        public double[] Numbers(string outFile, int row)
        {
            return Csv("OUT/" + outFile)[row].Skip(1).Select(double.Parse).ToArray();
        }
    }
}
