using System;

namespace Microsoft.UltraCam.Core.Managed.SystemInformation
{
    /// <summary>
    /// Provides access to host system and runtime information (system info, OS info, computer info).
    /// </summary>
    public interface ISystemInformationController : IDisposable
    {
        /// <summary>
        /// Returns the system information about the current system.
        /// 
        /// </summary>
        SystemInfo GetSystemInformation();

        #region System Performance Counters

        /// <summary>
        /// Gets the average CPU utilization (in percent).
        /// 
        /// </summary>
        double AverageCpuUtilization { get; }

        /// <summary>
        /// Gets the average amount of free memory (in megabytes).
        /// 
        /// </summary>
        double AverageFreeRam { get; }

        /// <summary>
        /// Gets the average amount of memory utilization (in percent).
        /// 
        /// </summary>
        double AverageRamUtilization { get; }

        #endregion
    }
}
