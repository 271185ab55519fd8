/*
 * Gathers a one-time description of the machine through WMI, the registry, DNS and a kernel32
 * memory query. It keeps CPU and free-memory averages up to date from performance counters sampled
 * on a timer. The snapshot and its lock are static, so every controller instance and every static
 * caller share one SystemInfo, while the counters, timer and averaging buffers belong to each
 * instance. The constructor ensures the snapshot exists, seeds its averages from the counters,
 * then starts the timer, whose callbacks add up samples and publish an average every few ticks.
 * Dispose stops the timer, waits for running callbacks, then releases the counters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;

using System.Management;

using FullVersion = System.Version;
using Microsoft.Win32;

namespace Microsoft.UltraCam.Core.Managed.SystemInformation
{
    public class SystemInformationController : ISystemInformationController, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Order matters: InitPerformanceCounters writes into the snapshot that
        /// ReadSystemInformation creates. The timer is created stopped and started only once the
        /// counters exist, firing at once and then every m_QueryInterval milliseconds.
        /// </summary>
        public SystemInformationController()
        {
            ReadSystemInformation();
            InitPerformanceCounters();
            m_PerformanceTimer = new Timer(ReadPerformanceCounters, null, Timeout.Infinite, Timeout.Infinite);
            m_PerformanceTimer.Change(0, m_QueryInterval);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Each getter reads the shared snapshot under m_SyncRoot, the same lock the timer callback
        /// holds while publishing new averages.
        /// </summary>
        public double AverageCpuUtilization
        {
            get
            {
                lock (m_SyncRoot)
                {
                    return m_SystemInformation.AverageCpuUtilization;
                }
            }
        }

        public double AverageFreeRam
        {
            get
            {
                lock (m_SyncRoot)
                {
                    return m_SystemInformation.AverageFreeRam;
                }
            }
        }
        public double AverageRamUtilization
        {
            get
            {
                lock (m_SyncRoot)
                {
                    return m_SystemInformation.AverageRamUtilization;
                }
            }
        }

        #endregion Properties

        /// <summary>
        /// Searches the subkey tree below searchStart depth-first for a subkey with exactly this
        /// name. It returns true on the first match at any depth, and false when searchStart is
        /// null or nothing matches. A subkey that cannot be opened is logged and skipped rather
        /// than ending the search.
        /// </summary>
        private static bool SearchRegistryKey(RegistryKey searchStart, string keyName)
        {
            if (searchStart != null)
            {
                foreach (var subKeyName in searchStart.GetSubKeyNames())
                {
                    // string.Compare without options is case-sensitive, so a key name in different
                    // letter case does not match.
                    if (string.Compare(subKeyName, keyName) == 0) 
                    {
                        return true;
                    }
                    try
                    {
                        if (SearchRegistryKey(searchStart.OpenSubKey(subKeyName), keyName))
                        {
                            return true;
                        }
                    }
                    catch (Exception e)
                    {
                        Tracer.Verbose("Could not check RegistryKey [{0}]. Details: {1}", subKeyName, e.Message);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Maps the NT version from Environment.OSVersion to the enum: 6.0 gives WinVista, 6.1
        /// Win7, and any other 6.x or a major above 6 gives Newer. 5.2 gives WinServer2003 (with or
        /// without the update key), 5.1 WinXP or WinXP_SP3, and 5.0 Win2000. Everything else,
        /// including non-NT platforms, gives Older. Later &gt;= and &lt; comparisons on the result
        /// rely on the enum values being ordered by release.
        /// </summary>
        public static OSInformation.OperatingSystemType GetOperatingSystem()
        {
            OperatingSystem osSystem = Environment.OSVersion;
            if (osSystem.Platform == PlatformID.Win32NT)
            {
                if (osSystem.Version.Major > 6)
                {
                    return OSInformation.OperatingSystemType.Newer;
                }
                else if (osSystem.Version.Major == 6)
                {
                    if (osSystem.Version.Minor == 0)
                    {
                        return OSInformation.OperatingSystemType.WinVista;
                    }
                    else if (osSystem.Version.Minor == 1)
                    {
                        return OSInformation.OperatingSystemType.Win7;
                    }
                    else
                    {
                        return OSInformation.OperatingSystemType.Newer;
                    }
                }
                else if (osSystem.Version.Major == 5)
                {
                    if (osSystem.Version.Minor == 2)
                    {
                        if (SearchRegistryKey(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MICROSOFT\Updates"), "KB932370"))
                        {
                            return OSInformation.OperatingSystemType.WinServer2003_KB932370;
                        }
                        else
                        {
                            return OSInformation.OperatingSystemType.WinServer2003;
                        }
                    }
                    else if (osSystem.Version.Minor == 1)
                    {
                        // Returns WinXP_SP3 as soon as any operating system row reports service
                        // pack major version 3. No rows, or other versions, fall through to WinXP.
                        ManagementObjectSearcher osSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
                        foreach (ManagementObject osInfo in osSearcher.Get())
                        {
                            if (Convert.ToUInt16(osInfo["ServicePackMajorVersion"]) == 3)
                            {
                                return OSInformation.OperatingSystemType.WinXP_SP3;
                            }
                        }
                        return OSInformation.OperatingSystemType.WinXP;
                    }
                    else if (osSystem.Version.Minor == 0)
                    {
                        return OSInformation.OperatingSystemType.Win2000;
                    }
                }
            }
            return OSInformation.OperatingSystemType.Older;
        }
        /// <summary>
        /// Returns the shared instance itself, not a copy, so the caller sees later average
        /// updates. The result is null if the snapshot read failed.
        /// </summary>
        public SystemInfo GetSystemInformation()
        {
            lock (m_SyncRoot)
            {
                return m_SystemInformation;
            }
        }

        #region MEMORYSTATUSEX
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX lpBuffer);

        /// <summary>
        /// Field order and types mirror the native structure. Two 4-byte ints and seven 8-byte
        /// ulongs make the 64 bytes put into dwLength below.
        /// </summary>
        public struct MEMORYSTATUSEX
        {
            public int dwLength;
            public int dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }
        #endregion MEMORYSTATUSEX

        /// <summary>
        /// These are static, so the lock and the snapshot are shared by all controller instances
        /// and by the static readers.
        /// </summary>
        private static object m_SyncRoot = new object();
        private static SystemInfo m_SystemInformation = null;
        /// <summary>
        /// m_IsAlreadyRead is set once a read succeeds, so later calls return the shared snapshot
        /// instead of reading it again.
        /// </summary>
        private static bool m_IsAlreadyRead = false;
        /// <summary>
        /// Reads the snapshot once under the lock and returns the cached one afterwards. If an
        /// exception escapes, the snapshot is set to null and m_IsAlreadyRead stays false, so the
        /// next call tries again. The OS and computer readers catch their own errors and return
        /// null, which leaves a null member in a snapshot that still counts as read.
        /// </summary>
        public static SystemInfo ReadSystemInformation()
        {
            lock (m_SyncRoot)
            {
                if (!m_IsAlreadyRead)
                {
                    try
                    {
                        m_SystemInformation = new SystemInfo();

                        var operatingSystem = GetOperatingSystem();
                        m_SystemInformation.OSInformation = ReadOsInformation(operatingSystem);

                        m_SystemInformation.ComputerInformation = ReadComputerInformation(operatingSystem);

                        m_SystemInformation.VideoInformation = ReadVideoInformation();

                        MEMORYSTATUSEX memStatus = new MEMORYSTATUSEX();
                        // The native call requires dwLength to hold the structure size before it
                        // fills in the rest.
                        memStatus.dwLength = 64;
                        bool bRes = GlobalMemoryStatusEx(ref memStatus);
                        // Shifting by 20 divides the byte count by 1,048,576, so 17,179,869,184
                        // bytes becomes 16384 MB. If the call fails the field stays 0, and
                        // AverageRamUtilization then reports 0.0.
                        m_SystemInformation.MemoryCapacity = (int)(memStatus.ullTotalPhys >> 20);  //in MB

                        m_IsAlreadyRead = true;
                    }
                    catch (Exception e)
                    {
                        Tracer.Error(e, "Unexpected exception while reading system information.");
                        m_SystemInformation = null;
                    }
                }

                return m_SystemInformation;
            }
        }

        /// <summary>
        /// Fills OSInformation from the first Win32_OperatingSystem row only. With no rows the name
        /// becomes "unknown" and the architecture and service pack are left unset. The type and
        /// version come from the passed enum and Environment.OSVersion, and any exception yields
        /// null.
        /// </summary>
        private static OSInformation ReadOsInformation(OSInformation.OperatingSystemType operatingSystem)
        {
            OSInformation osInfo = new OSInformation();

            try
            {
                var osSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
                ManagementObjectCollection collection = osSearcher.Get();
                ManagementObjectCollection.ManagementObjectEnumerator itEnum = collection.GetEnumerator();
                if (itEnum.MoveNext())
                {
                    osInfo.OperatingSystemName = itEnum.Current["Caption"].ToString();
                    // Builds a two-part version from the major and minor service pack numbers, so
                    // 3 and 0 give 3.0.
                    osInfo.ServicePackVersion = new FullVersion(Convert.ToUInt16(itEnum.Current["ServicePackMajorVersion"]),
                                                                Convert.ToUInt16(itEnum.Current["ServicePackMinorVersion"]));

                    //query architecture only on newer OSes, otherwise won't work
                    if (operatingSystem >= OSInformation.OperatingSystemType.WinVista)
                    {
                        osInfo.OperatingSystemArchitecture = itEnum.Current["OSArchitecture"].ToString();
                    }
                    else
                    {
                        osInfo.OperatingSystemArchitecture = "unknown";
                    }
                }
                else
                {
                    osInfo.OperatingSystemName = "unknown";
                }
                osInfo.OperatingSystem = operatingSystem;
                osInfo.OperatingSystemVersion = Environment.OSVersion.Version;
            }
            catch (Exception e)
            {
                Tracer.Error(e, "Unexpected exception while reading OS information");
                osInfo = null;
            }

            return osInfo;
        }

        /// <summary>
        /// Builds the processor entries and a core count. From WinServer2003 onward, cores are
        /// summed over the Win32_Processor rows, so two sockets of 4 cores give 8. On older
        /// systems, NumberOfProcessors from Win32_ComputerSystem is added instead and halved below.
        /// Any exception yields null.
        /// </summary>
        private static ComputerInformation ReadComputerInformation(OSInformation.OperatingSystemType operatingSystem)
        {
            ComputerInformation compInfo = new ComputerInformation();

            try
            {
                var processorList = new List<InfoProcessor>();
                ManagementObjectSearcher procSearcher = null;
                if (operatingSystem >= OSInformation.OperatingSystemType.WinServer2003)
                {
                    procSearcher = new ManagementObjectSearcher("SELECT Name, MaxClockSpeed, NumberOfCores FROM Win32_Processor");
                }
                else
                {
                    procSearcher = new ManagementObjectSearcher("SELECT Name, MaxClockSpeed FROM Win32_Processor");
                }
                foreach (var procInfo in procSearcher.Get())
                {
                    InfoProcessor proc = new InfoProcessor();
                    proc.Name = procInfo["Name"].ToString();
                    uint clock = 0;
                    // A clock speed that does not parse leaves 0 in the entry.
                    uint.TryParse(procInfo["MaxClockSpeed"].ToString(), out clock);
                    proc.MaxClockSpeed = clock;
                    processorList.Add(proc);
                    if (operatingSystem >= OSInformation.OperatingSystemType.WinServer2003)
                    {
                        compInfo.NumberOfCores += Convert.ToUInt32(procInfo["NumberOfCores"]);
                    }
                }

                compInfo.Processors = processorList;
                compInfo.ComputerName = Dns.GetHostName();
                compInfo.UserName = Environment.UserDomainName + "\\" + Environment.UserName;

                procSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem");
                foreach (var procInfo in procSearcher.Get())
                {
                    //NumberOfCore not defined before Server2003, thus we use NumberOfProcessors
                    if (operatingSystem < OSInformation.OperatingSystemType.WinServer2003)
                    {
                        compInfo.NumberOfCores += Convert.ToUInt32(procInfo["NumberOfProcessors"]);
                    }
                    compInfo.Model = procInfo["model"].ToString();
                    compInfo.Manufacturer = procInfo["manufacturer"].ToString();
                    compInfo.SystemType = procInfo["systemtype"].ToString();
                    Object partOfDomain = procInfo["partofdomain"];
                    compInfo.IsPartOfDomain = false;
                    if (partOfDomain != null && (bool)partOfDomain)
                    {
                        compInfo.IsPartOfDomain = true;
                    }
                    // The same WMI domain value goes to Domain when the machine is domain-joined
                    // and to Workgroup otherwise, and the other field is left unset.
                    Object domain = procInfo["domain"];
                    if (domain != null)
                    {
                        if (compInfo.IsPartOfDomain)
                        {
                            compInfo.Domain = domain.ToString();
                        }
                        else
                        {
                            compInfo.Workgroup = domain.ToString();
                        }
                    }
                }

                //XP and earlier platforms returns the real number of cores multiplied by the number of the logical ones
                if (operatingSystem < OSInformation.OperatingSystemType.WinServer2003)
                {
                    // Integer halving rounds down, for example 3 becomes 1, and a single processor
                    // stays 1. IsPseudoNumberOfCores records that the count is estimated.
                    if (compInfo.NumberOfCores > 1)
                    {
                        compInfo.NumberOfCores /= 2;
                    }
                    compInfo.IsPseudoNumberOfCores = true;
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e, "Unexpected exception while reading computer information");
                compInfo = null;
            }

            return compInfo;
        }
        /// <summary>
        /// Lists every Win32_VideoController row as a VideoInformation entry. On an exception the
        /// entries collected before it are still returned, so the list can be partial or empty but
        /// is never null.
        /// </summary>
        private static List<VideoInformation> ReadVideoInformation()
        {
            List<VideoInformation> videoInfo = new List<VideoInformation>();

            try
            {
                var videoSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");

                ManagementObjectCollection collection = videoSearcher.Get();

                foreach (var videoController in collection)
                {
                    var vidInfo = new VideoInformation();
                    vidInfo.VideoManufacturer = videoController["AdapterCompatibility"].ToString();
                    vidInfo.VideoModel = videoController["Name"].ToString();
                    // AdapterRAM is in bytes, and dividing twice by 1024 gives whole megabytes, so
                    // 536,870,912 becomes 512.
                    vidInfo.VideoMemoryInMB = Convert.ToUInt32(videoController["AdapterRAM"]) / 1024 / 1024;

                    videoInfo.Add(vidInfo);
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e, "Unexpected exception while reading video informations.");
            }

            return videoInfo;
        }

        #region Performance Counters

        PerformanceCounter m_CpuCounter;
        PerformanceCounter m_RamCounter;

        /// <summary>
        /// With a 3000 ms interval and a width of 5, each published average covers five samples,
        /// about 15 seconds.
        /// </summary>
        int m_QueryInterval = 3000;
        int m_AverageWidth = 5;

        Timer m_PerformanceTimer;

        /// <summary>
        /// Creates the counters and writes their first readings straight into the snapshot, so the
        /// averages have a value before the first full block of samples. On failure a counter can
        /// stay null, which ReadPerformanceCounters checks.
        /// </summary>
        private void InitPerformanceCounters()
        {
            try
            {
                m_CpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                m_RamCounter = new PerformanceCounter("Memory", "Available MBytes");
                m_SystemInformation.AverageCpuUtilization = m_CpuCounter.NextValue(); //the first value is always 0.0, other sucessive calls will return a realistic CPU value
                m_SystemInformation.AverageFreeRam = m_RamCounter.NextValue();
            }
            catch (Exception e)
            {
                Tracer.Error(e, "SystemInformationController: could not InitPerformanceCounters.");
            }
        }

        /// <summary>
        /// Per-instance block state: the number of samples taken so far and their running sums,
        /// reset after each published average.
        /// </summary>
        int m_AverageCounter = 0;
        double m_CpuUtilizationBuffer = 0.0;
        double m_FreeRamSizeBuffer = 0.0;
        /// <summary>
        /// Runs on thread-pool threads and takes m_SyncRoot only to store the averages. Overlapping
        /// callbacks can race on the block counters and sums.
        /// </summary>
        private void ReadPerformanceCounters(object state)
        {
            // Counted before the try, so a sample that throws still counts toward the block of
            // m_AverageWidth.
            m_AverageCounter++;

            try
            {
                if (m_CpuCounter != null)
                {
                    m_CpuUtilizationBuffer += m_CpuCounter.NextValue();
                }
                if (m_RamCounter != null)
                {
                    m_FreeRamSizeBuffer += m_RamCounter.NextValue(); 
                }

                // Example: CPU samples 10, 20, 30, 40 and 50 sum to 150, and 150 / 5 publishes 30.
                // A counter that is null adds nothing, so its average comes out as 0.
                if (m_AverageCounter >= m_AverageWidth)
                {
                    lock (m_SyncRoot)
                    {
                        m_SystemInformation.AverageCpuUtilization = m_CpuUtilizationBuffer / m_AverageWidth;
                        m_SystemInformation.AverageFreeRam = m_FreeRamSizeBuffer / m_AverageWidth;
                    }
                    m_AverageCounter = 0;
                    m_CpuUtilizationBuffer = 0.0;
                    m_FreeRamSizeBuffer = 0.0;
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e, "Unexpected exception while reading performance counters.");
                
            }
        }

        #endregion Performance Counters

        #region Destructor & Dispose Methods

        private bool m_Disposed = false;
        public void Dispose()
        {
            // Tell the GC that the Finalize process no longer needs
            // to be run for this object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        // If any exceptions are thrown, that is okay.
        // Note that this method is not thread safe.
        // The caller is responsible for thread safety.
        private void Dispose(bool disposing)
        {
            Tracer.Info("Disposing UMWorker");

            // Check to see if Dispose has already been called.
            if (!m_Disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Stops further ticks before the timer is disposed.
                    m_PerformanceTimer.Change(Timeout.Infinite, Timeout.Infinite);

                    using (var waitHandle = new AutoResetEvent(false))
                    {
                        // Timer.Dispose(WaitHandle) signals the handle once callbacks already in
                        // progress have finished. Waiting here keeps the counters below from being
                        // disposed while a callback still uses them.
                        m_PerformanceTimer.Dispose(waitHandle);
                        waitHandle.WaitOne();
                    }

                    m_PerformanceTimer = null;

                    if (m_CpuCounter != null)
                    {
                        m_CpuCounter.Dispose();
                    }
                    if (m_RamCounter != null)
                    {
                        m_RamCounter.Dispose();
                    }
                }
            }
            // Set outside the check, so a second call skips the cleanup but still logs.
            m_Disposed = true;
        }

        #endregion Destructor & Dispose Methods
    }
}
