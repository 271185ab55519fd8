using System.Collections.Generic;

namespace Microsoft.UltraCam.Core.Managed.SystemInformation
{
    /// <summary>
    /// Provides access to host system and runtime information (system info, OS info, computer info).
    /// </summary>
    public interface ISystemInfo
    {
        /// <summary>
        /// Gets the average CPU utilization (in percent).
        /// </summary>
        double AverageCpuUtilization { get; }

        /// <summary>
        /// Gets the average amount of free memory (in megabytes).
        /// </summary>
        double AverageFreeRam { get; }

        /// <summary>
        /// Gets the average amount of memory utilization (in percent).
        /// </summary>
        double AverageRamUtilization { get; }

        /// <summary>
        /// Gets computer information
        /// </summary>
        IComputerInformation ComputerInformation { get; }

        /// <summary>
        /// Gets the physical memory capacity (in megabytes).
        /// </summary>
        int MemoryCapacity { get; }

        /// <summary>
        /// Gets the operating system information.
        /// </summary>
        IOSInformation OSInformation { get; }

        /// <summary>
        /// Gets the list of video card information.
        /// </summary>
        IEnumerable<IVideoInformation> VideoInformation { get; }
    }
}
