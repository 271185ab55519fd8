/*
 * Plain data-contract classes that carry a computer's identity, its processors, its video adapter
 * and its operating system between processes. ComputerInformation, VideoInformation and
 * OSInformation each have a copy constructor that copies every property one by one.
 * ComputerInformation holds InfoProcessor objects in a list and also exposes them through its
 * interface as IInfoProcessor. Only properties or fields marked DataMember take part in
 * serialization.
 */
using System;
using System.Collections.Generic;

using System.Security.Principal;
using System.Management;
using System.Runtime.Serialization;

namespace Microsoft.UltraCam.Core.Managed.SystemInformation
{
    [DataContract]
    public class ComputerInformation : IComputerInformation
    {
        public ComputerInformation()
        {
            this.Processors = new List<InfoProcessor>();
        }
        /// <summary>
        /// info must not be null, since its Processors list is read at once.
        /// </summary>
        public ComputerInformation(ComputerInformation info)
        {
            // This is a shallow copy. The list is new, but the InfoProcessor objects are shared.
            this.Processors = new List<InfoProcessor>(info.Processors);
            this.ComputerName = info.ComputerName;
            this.UserName = info.UserName;
            this.NumberOfCores = info.NumberOfCores;
            this.IsPseudoNumberOfCores = info.IsPseudoNumberOfCores;
            this.Model = info.Model;
            this.Manufacturer = info.Manufacturer;
            this.SystemType = info.SystemType;
            this.Domain = info.Domain;
            this.Workgroup = info.Workgroup;
            this.IsPartOfDomain = info.IsPartOfDomain;
        }

        /// <summary>
        /// Returns the same list instance, not a copy, so changes to Processors are visible through
        /// the interface. The conversion needs no cast because IEnumerable&lt;T&gt; is covariant
        /// and InfoProcessor implements IInfoProcessor.
        /// </summary>
        System.Collections.Generic.IEnumerable<IInfoProcessor> IComputerInformation.Processors
        {
            get { return this.Processors; }
        }
        [DataMember]
        public List<InfoProcessor> Processors { get; set; }
        [DataMember]
        public string ComputerName { get; set; }
        [DataMember]
        public string UserName { get; set; }

        //obsolete
        [Obsolete("NumberOfCores could be invalid. When using this property you should always check the \"IsPseudoNumberOfCores\"")]
        [DataMember]
        public UInt32 NumberOfCores { get; set; }
        /// <summary>
        /// When true, NumberOfCores may hold a value that is not the real core count.
        /// </summary>
        [DataMember]
        public bool IsPseudoNumberOfCores { get; set; }

        [DataMember]
        public string Model {get; set; }
        [DataMember]
        public string Manufacturer{get; set; }
        [DataMember]
        public string SystemType {get; set; }
        [DataMember]
        public string Domain{get; set; }
        [DataMember]
        public string Workgroup {get; set; }
        [DataMember]
        public bool IsPartOfDomain { get; set; }
    }

    #region VideoInformation
    [DataContract]
    public class VideoInformation : IVideoInformation
    {
        public VideoInformation()
        {
        }

        /// <summary>
        /// Copies all three properties of info, which must not be null.
        /// </summary>
        public VideoInformation(VideoInformation info)
        {
            this.VideoModel = info.VideoModel;
            this.VideoManufacturer = info.VideoManufacturer;
            this.VideoMemoryInMB = info.VideoMemoryInMB;
        }

        #region IVideoInformation Members

        [DataMember]
        public string VideoModel
        {
            get;
            set;
        }
        [DataMember]
        public string VideoManufacturer
        {
            get;
            set;
        }
        [DataMember]
        public UInt32 VideoMemoryInMB
        {
            get;
            set;
        }
        #endregion
    }
    #endregion

    #region OSInformation
    [DataContract]
    public class OSInformation : IOSInformation
    {
        /// <summary>
        /// Constructor. 
        /// </summary>
        public OSInformation()
        {
            // Both versions start at 0.0, so code-built instances never expose null versions.
            this.OperatingSystemVersion = new System.Version();
            this.ServicePackVersion = new System.Version();
        }


        /// <summary>
        /// Takes the interface, so any IOSInformation can be copied. The Version references are
        /// shared, which is harmless because System.Version is immutable.
        /// </summary>
        public OSInformation(IOSInformation info)
        {
            this.OperatingSystem = info.OperatingSystem;
            this.OperatingSystemName = info.OperatingSystemName;
            this.OperatingSystemVersion = info.OperatingSystemVersion;
            this.ServicePackVersion = info.ServicePackVersion;
            this.OperatingSystemArchitecture = info.OperatingSystemArchitecture;
        }

        #region Public Methods

        [DataMember]
        public string OperatingSystemName
        {
            set;
            get;
        }
        [DataMember]
        public OperatingSystemType OperatingSystem
        {
            set;
            get;
        }
        [DataMember]
        public System.Version OperatingSystemVersion
        {
            set;
            get;
        }
        [DataMember]
        public System.Version ServicePackVersion
        {
            set;
            get;
        }
        [DataMember]
        public string OperatingSystemArchitecture
        {
            set;
            get;
        }
        #endregion

        /// <summary>
        /// The numbers rise in the listed order, with Older at 0 and Newer at uint.MaxValue, so
        /// Newer compares above every named system.
        /// </summary>
        [Serializable]
        public enum OperatingSystemType : uint
        {
            Older = 0,
            Win2000 = 1,
            WinXP = 2,
            WinServer2003 = 3,
            WinServer2003_KB932370 = 4, //ws2003 updated with KB932370
            WinXP_SP3 = 5,
            WinVista = 6,
            Win7 = 7,
            Newer = uint.MaxValue
        }
    }

    #endregion

    #region InfoProcessor
    [DataContract]
    public class InfoProcessor : IInfoProcessor
    {
        /// <summary>
        /// The private fields, not the properties, are the data members, so deserialization fills
        /// them directly and the Name setter's trimming does not run on deserialized data.
        /// </summary>
        [DataMember]
        private string m_Name;
        [DataMember]
        private UInt32 m_MaxClockSpeed;

        #region Public Methods

        public string Name
        {
            get { return this.m_Name; }
            // Removes each run of three spaces from left to right: "A   B" becomes "AB", and four
            // spaces "A    B" become "A B". value must not be null, because Replace is called on
            // it.
            set { this.m_Name = value.Replace("   ", string.Empty); }
        }
        public UInt32 MaxClockSpeed
        {
            get { return this.m_MaxClockSpeed; }
            set { this.m_MaxClockSpeed = value; }
        }

        #endregion
    }
    #endregion
}
