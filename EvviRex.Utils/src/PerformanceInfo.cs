using Microsoft.VisualBasic.Devices;

namespace EvviRex.Utils
{
    /// <summary>
    /// Physical memory of the machine, for the memory indicators of scenProc and the batch runner.
    /// </summary>
    public static class PerformanceInfo
    {
        public static long GetPhysicalAvailableMemoryInMiB() => (long)(new ComputerInfo().AvailablePhysicalMemory / (1024 * 1024));

        /// <summary>
        /// Percentage of physical memory in use, 0 to 100.
        /// </summary>
        public static int GetMemoryUsagePercentage()
        {
            var info = new ComputerInfo();
            return (int)(100 - info.AvailablePhysicalMemory * 100 / info.TotalPhysicalMemory);
        }
    }
}
