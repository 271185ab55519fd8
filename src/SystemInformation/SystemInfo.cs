/*
 * Holds one snapshot of machine details plus running CPU and free-memory averages. The details are
 * exposed as concrete types for data-contract serialization and through the read-only ISystemInfo
 * interface. The two average setters raise PropertyChanged only when the value actually changes. A
 * change of free memory also announces the RAM utilization percentage, which is computed from free
 * memory and MemoryCapacity on every read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Microsoft.UltraCam.Core.Managed.SystemInformation
{
    [DataContract]
    public class SystemInfo : ISystemInfo, INotifyPropertyChanged
    {
        #region Constructors

        public SystemInfo()
        {
            VideoInformation = new List<VideoInformation>();
            ComputerInformation = new ComputerInformation();
            OSInformation = new OSInformation();
            VideoInformation = new List<VideoInformation>();
        }

        /// <summary>
        /// Copies the averages through the public properties, so the CPU value arrives already
        /// rounded: 12.34 in the source is stored as 12.3. The video list is a new list that holds
        /// the same VideoInformation objects as the source.
        /// </summary>
        public SystemInfo(SystemInfo info)
        {
            AverageFreeRam = info.AverageFreeRam;
            AverageCpuUtilization = info.AverageCpuUtilization;
            MemoryCapacity = info.MemoryCapacity;
            ComputerInformation = new ComputerInformation(info.ComputerInformation);
            OSInformation = new OSInformation(info.OSInformation);
            VideoInformation = new List<VideoInformation>(info.VideoInformation);
        }

        #endregion Constructors

        #region ISystemInfo

        IComputerInformation ISystemInfo.ComputerInformation
        {
            get { return ComputerInformation; }
        }

        IOSInformation ISystemInfo.OSInformation
        {
            get { return OSInformation; }
        }

        IEnumerable<IVideoInformation> ISystemInfo.VideoInformation
        {
            get { return VideoInformation; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot turn the call into a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion ISystemInfo

        #region Properties

        [DataMember]
        public ComputerInformation ComputerInformation { get; set; }
        [DataMember]
        public OSInformation OSInformation { get; set; }
        [DataMember]
        public List<VideoInformation> VideoInformation { get; set; }

        /// <summary>
        /// The backing fields, not the properties, are data members. Serialization therefore keeps
        /// the unrounded CPU value and bypasses the setters and their change events.
        /// </summary>
        [DataMember]
        private double m_AverageCpuUtilization;
        [DataMember]
        private double m_AverageFreeRam;

        [DataMember]
        public int MemoryCapacity { get; set; }

        public double AverageCpuUtilization
        {
            get
            {
                // The value is rounded to one decimal on every read, so 37.46 reads as 37.5.
                return Math.Round(m_AverageCpuUtilization, 1);
            }
            set
            {
                if (m_AverageCpuUtilization != value)
                {
                    m_AverageCpuUtilization = value;
                    NotifyPropertyChanged("AverageCpuUtilization");
                }
            }
        }

        public double AverageFreeRam
        {
            get
            {
                return m_AverageFreeRam;
            }
            set
            {
                if (m_AverageFreeRam != value)
                {
                    m_AverageFreeRam = value;
                    NotifyPropertyChanged("AverageFreeRam");
                    // AverageRamUtilization has no setter, so raising its name here is the only
                    // change notice it gets.
                    NotifyPropertyChanged("AverageRamUtilization");
                }
            }
        }
        public double AverageRamUtilization
        {
            get
            {
                // A MemoryCapacity of zero or less gives 0.0 instead of a division by zero.
                // Example: 8192 MB capacity with 2048 MB free gives 100 × (1 − 0.25) = 75.0.
                if (MemoryCapacity > 0)
                {
                    return Math.Round(100.0 * (1.0 - m_AverageFreeRam / MemoryCapacity), 1);
                }
                else
                {
                    return 0.0;
                }
            }
        }
        #endregion Properties
    }
}
