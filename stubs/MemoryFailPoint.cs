// Stand-in for System.Runtime.MemoryFailPoint, which Mono leaves unimplemented: before a large step, Program asks
// for sizeInMegabytes; it throws InsufficientMemoryException when the machine has less memory available than that
// (MemAvailable in /proc/meminfo), else returns. It reserves nothing, so Dispose has nothing to release.
using System.IO;
using System.Linq;

namespace System.Runtime
{
    internal class MemoryFailPoint : IDisposable
    {
        /// <summary>
        /// Zero or negative sizes pass here; .NET throws ArgumentOutOfRangeException.
        /// </summary>
        public MemoryFailPoint(int sizeInMegabytes)
        {
            string line = File.ReadAllLines("/proc/meminfo").First(l => l.StartsWith("MemAvailable:"));
            long availableKB = long.Parse(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]);
            if (availableKB < (long)sizeInMegabytes * 1024)
                throw new InsufficientMemoryException("Insufficient memory to meet the request for " + sizeInMegabytes + " MB.");
        }

        public void Dispose()
        {
        }
    }
}
