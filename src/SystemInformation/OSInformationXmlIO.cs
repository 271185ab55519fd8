/*
 * Serializes OSInformation as five child elements: name, OS type, architecture, OS version and
 * service pack version. ReadFromFile returns at once when an element is missing. When the type or
 * a version text cannot be parsed, it records a value error and keeps reading, so one Status can
 * hold several value errors and the affected fields keep their previous values. WriteToFile writes
 * the elements in the same order, using each value's ToString form, which is the form the parsers
 * on the read side accept.
 */
using System;
using System.Xml;

namespace Microsoft.UltraCam.Core.Managed.SystemInformation
{
    internal class OSInformationXmlIO : IXmlIO<OSInformation>
    {
        #region Constants

        private const string Name = "Name";
        private const string Type = "Type";
        private const string Architecture = "Architecture";
        private const string Version = "Version";
        private const string ServicePack = "ServicePack";

        #endregion Constants

        #region Public Methods
        
        public Status ReadFromFile(OSInformation objectToRead, XmlNode containingNode, int documentVersion)
        {
            Status status = new Status();
            XmlNode name = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, Name);
            if (name == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, Name);
                return status;
            }
            objectToRead.OperatingSystemName = name.InnerText;

            XmlNode type = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, Type);
            if (type == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, Type);
                return status;
            }
            try
            {
                // Enum.Parse matches member names case-sensitively and also accepts numeric text
                // such as "3", which it converts even if no member has that value. Any other text
                // throws and is caught below.
                objectToRead.OperatingSystem = (OSInformation.OperatingSystemType)Enum.Parse(typeof(OSInformation.OperatingSystemType), type.InnerText);
            }
            catch (Exception)
            {
                // There is no return here, so reading continues with Architecture.
                XmlFileIOControllerHelpers.SetParsingValueFailed(ref status, Type, type.InnerText); 
            }

            XmlNode architecture = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, Architecture);
            if (architecture == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, Architecture);
                return status;
            }
            objectToRead.OperatingSystemArchitecture = architecture.InnerText;

            XmlNode version = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, Version);
            if (version == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, Version);
                return status;
            }
            try
            {
                // System.Version needs at least a major and a minor part. "6.1" or "6.1.7601"
                // parse, while "6" or empty text throw and become a value error.
                objectToRead.OperatingSystemVersion = new System.Version(version.InnerText);
            }
            catch (Exception)
            {
                XmlFileIOControllerHelpers.SetParsingValueFailed(ref status, Version, version.InnerText);
            }

            XmlNode servicePack = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, ServicePack);
            if (servicePack == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, ServicePack);
                return status;
            }
            try
            {
                // The service pack is stored as a Version, so its text also needs at least two
                // parts, for example "3.0".
                objectToRead.ServicePackVersion = new System.Version(servicePack.InnerText);
            }
            catch (Exception)
            {
                XmlFileIOControllerHelpers.SetParsingValueFailed(ref status, ServicePack, servicePack.InnerText);
            }

            return status;
        }

        /// <summary>
        /// Always returns a fresh Status with no error set. The name and the two Version properties
        /// must be non-null, since ToString is called on each of them.
        /// </summary>
        public Status WriteToFile(OSInformation objectToWrite, XmlNode parentNode)
        {
            XmlNode newNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, Name, null);
            newNode.InnerText = objectToWrite.OperatingSystemName.ToString();
            parentNode.AppendChild(newNode);

            newNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, Type, null);
            // Enum ToString writes the member name, or the number for a value with no member, and
            // Enum.Parse reads either back.
            newNode.InnerText = objectToWrite.OperatingSystem.ToString();
            parentNode.AppendChild(newNode);

            newNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, Architecture, null);
            newNode.InnerText = objectToWrite.OperatingSystemArchitecture;
            parentNode.AppendChild(newNode);

            newNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, Version, null);
            newNode.InnerText = objectToWrite.OperatingSystemVersion.ToString();
            parentNode.AppendChild(newNode);

            newNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, ServicePack, null);
            newNode.InnerText = objectToWrite.ServicePackVersion.ToString();
            parentNode.AppendChild(newNode);

            return new Status();
        }

        #endregion Public Methods
    }
}
