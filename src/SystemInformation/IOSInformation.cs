using System;

namespace Microsoft.UltraCam.Core.Managed.SystemInformation
{
    /// <summary>
    /// Version and type details of the host operating system.
    /// </summary>
    public interface IOSInformation
    {
        /// <summary>
        /// Gets the operating system.
        /// 
        /// </summary>
		OSInformation.OperatingSystemType OperatingSystem { get; }

        /// <summary>
        ///     Gets the operating system architecture.
        /// </summary>
        string OperatingSystemArchitecture { get; }

        /// <summary>
        ///     Gets the operating system's human-readable name. 
        /// </summary>
        string OperatingSystemName { get; }

        /// <summary>
        ///     Gets the operating system's version.
        /// </summary>
        Version OperatingSystemVersion { get; }

        /// <summary>
        /// Gets the operating system's Service Pack version.
        /// 
        /// </summary>
		Version ServicePackVersion { get; }
    }
}
