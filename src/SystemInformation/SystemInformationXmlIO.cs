/*
 * Converts system information to and from XML, using one child element per part: operating system,
 * memory capacity, computer information and a list of video entries. Reading and writing use the
 * same tag names and order. Each nested part is handed to its own XML reader or writer together
 * with the child node it owns. Both directions stop at the first failure and return the status so
 * far, which leaves the target object or document partly filled. VideoInformationXmlIO handles a
 * single video entry made of manufacturer, model and memory size.
 */
using System.Collections.Generic;
using System.Xml;

namespace Microsoft.UltraCam.Core.Managed.SystemInformation
{
    public class SystemInformationXmlIO : IXmlIO<SystemInfo>
    {
        #region Constants

        #region Tags

        private const string OperatingSystem = "OperatingSystem";

        private const string ComputerInfo = "ComputerInformation";

        private const string VideoInfoList = "VideoInformationList";

        private const string VideoInfo = "VideoInformation";

        private const string MemoryCapacity = "MemoryCapacity";

        private const string Unit = "Unit";

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the four required children of containingNode in a fixed order; documentVersion is
        /// only passed on to the nested readers.
        /// </summary>
        public Status ReadFromFile(SystemInfo objectToRead, XmlNode containingNode, int documentVersion)
        {
            var status = new Status();

            // Read the operating system
            var node = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, OperatingSystem, false);
            // A missing OperatingSystem element ends the read before anything is assigned.
            if (node == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, OperatingSystem);
                return status;
            }
            var osIOController = new OSInformationXmlIO();
            var osInformation = new OSInformation();
            status.Add(osIOController.ReadFromFile(osInformation, node, documentVersion));
            // OSInformation is assigned only after the nested read passes, so on failure
            // objectToRead keeps its earlier value.
            if (status.IsOk())
            {
                objectToRead.OSInformation = osInformation;
            }
            else
            {
                return status;
            }

            // Read the memory capacity
            node = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, MemoryCapacity, false);
            // The node must be an element: a null result, or any other node type, is reported as a
            // missing tag.
            var memoryCapacityXmlElement = node as XmlElement;
            if (memoryCapacityXmlElement == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, MemoryCapacity);
                return status;
            }
            // InnerText must parse as an int, for example "16384"; text such as "16 GB" fails and
            // is reported together with the text. The Unit attribute is not read.
            if (int.TryParse(memoryCapacityXmlElement.InnerText, out var size))
            {
                objectToRead.MemoryCapacity = size;
            }
            else
            {
                XmlFileIOControllerHelpers.SetParsingValueFailed(ref status, MemoryCapacity, memoryCapacityXmlElement.InnerText);
                return status;
            }

            // Read the Computer info
            node = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, ComputerInfo, false);
            if (node == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, ComputerInfo);
                return status;
            }
            var compInfoIOController = new ComputerInformationXmlIO();
            var compInfo = new ComputerInformation();
            status.Add(compInfoIOController.ReadFromFile(compInfo, node, documentVersion));
            if (status.IsOk())
            {
                objectToRead.ComputerInformation = compInfo;
            }
            else
            {
                return status;
            }

            // Read Video Information List
            node = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, VideoInfoList, false);
            if (node == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, VideoInfoList);
                return status;
            }
            // When SelectNodes returns null, the VideoInformation property is left untouched and
            // status is returned as it stands. Status is passed by reference so the helper can
            // record a problem.
            var videoInfoNodes = XmlFileIOControllerHelpers.SelectNodes(ref status, node, VideoInfo, false);
            if (videoInfoNodes != null)
            {
                // A fresh list replaces any previous contents, so entries never pile up across
                // repeated reads of the same object.
                objectToRead.VideoInformation = new List<VideoInformation>();
                foreach (XmlNode videoNode in videoInfoNodes)
                {
                    var videoInfo = new VideoInformation();
                    var videoInfoIOController = new VideoInformationXmlIO();
                    status.Add(videoInfoIOController.ReadFromFile(videoInfo, videoNode, documentVersion));
                    // The first video entry that fails ends the read; entries parsed before it
                    // stay in the list.
                    if (status.IsOk())
                    {
                        objectToRead.VideoInformation.Add(videoInfo);
                    }
                    else
                    {
                        return status;
                    }
                }
            }

            return status;
        }

        #endregion

        #region IXmlIO<SystemInfo> Members

        /// <summary>
        /// Appends the parts to parentNode in the order ReadFromFile expects, so the output can be
        /// read back by it.
        /// </summary>
        public Status WriteToFile(SystemInfo objectToWrite, XmlNode parentNode)
        {
            var status = new Status();

            // Write OS
            var node = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, OperatingSystem, null);
            // The element is attached before the nested writer fills it, so if that writer reports
            // an error the partly filled element stays in the document.
            parentNode.AppendChild(node);
            var osIoController = new OSInformationXmlIO();
            status.Add(osIoController.WriteToFile(objectToWrite.OSInformation, node));
            if (status.HasError())
            {
                return status;
            }

            // Write Memory Capacity
            var memoryNode = parentNode.OwnerDocument.CreateElement(MemoryCapacity, null);
            // The Unit attribute records megabytes, while the value is written as a bare integer
            // so that int.TryParse in ReadFromFile accepts it.
            memoryNode.SetAttribute(Unit, "MB");
            memoryNode.InnerText = objectToWrite.MemoryCapacity.ToString();
            parentNode.AppendChild(memoryNode);

            // Write compuer info
            node = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, ComputerInfo, null);
            parentNode.AppendChild(node);
            var compInfoIOController = new ComputerInformationXmlIO();
            status.Add(compInfoIOController.WriteToFile(objectToWrite.ComputerInformation, node));
            if (status.HasError())
            {
                return status;
            }

            // Write list of video information
            var videoInformationListNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, VideoInfoList, null);
            // The list element is written even when there are no video entries, because the reader
            // treats a missing list element as a failure.
            parentNode.AppendChild(videoInformationListNode);
            foreach (var videoInfo in objectToWrite.VideoInformation)
            {
                // Each entry gets its own element under the list and its own writer instance.
                var videoInformationNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, VideoInfo, null);
                videoInformationListNode.AppendChild(videoInformationNode);
                var videoInformationIOController = new VideoInformationXmlIO();
                status.Add(videoInformationIOController.WriteToFile(videoInfo, videoInformationNode));
                if (status.HasError())
                {
                    return status;
                }
            }

            return status;
        }

        #endregion
    }

    /// <summary>
    /// Reads and writes a single video entry as three child elements: Manufacturer, Model and
    /// Memory.
    /// </summary>
    internal class VideoInformationXmlIO : IXmlIO<VideoInformation>
    {
        #region Constants

        #region Tags

        private const string Manufacturer = "Manufacturer";

        private const string Model = "Model";

        private const string Memory = "Memory";

        private const string Unit = "Unit";

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// All three elements are required. Fields are assigned as they are read, so a failure
        /// leaves the earlier ones set on objectToRead.
        /// </summary>
        public Status ReadFromFile(VideoInformation objectToRead, XmlNode containingNode, int documentVersion)
        {
            var status = new Status();
            var node = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, Manufacturer, false);
            if (node == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, Manufacturer);
                return status;
            }
            // InnerText is taken as is, so an empty element gives an empty string rather than a
            // failure.
            objectToRead.VideoManufacturer = node.InnerText;

            node = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, Model, false);
            if (node == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, Model);
                return status;
            }
            objectToRead.VideoModel = node.InnerText;

            node = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, Memory, false);
            if (node == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, Memory);
                return status;
            }
            // Memory must parse as a uint, for example "4096"; a negative number, or text that
            // includes a unit, fails.
            if (uint.TryParse(node.InnerText, out var size))
            {
                objectToRead.VideoMemoryInMB = size;
            }
            else
            {
                XmlFileIOControllerHelpers.SetParsingValueFailed(ref status, Memory, node.InnerText);
                return status;
            }
            return status;
        }

        #endregion

        #region IXmlIO<VideoInformation> Members

        /// <summary>
        /// Nothing here adds to a status, so the returned Status is always a new one.
        /// </summary>
        public Status WriteToFile(VideoInformation objectToWrite, XmlNode parentNode)
        {
            // Write Manufacturer
            XmlNode node = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, Manufacturer, null);
            node.InnerText = objectToWrite.VideoManufacturer;
            parentNode.AppendChild(node);

            // Write Model
            node = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, Model, null);
            node.InnerText = objectToWrite.VideoModel;
            parentNode.AppendChild(node);

            // Write Memory
            var memoryNode = parentNode.OwnerDocument.CreateElement(Memory, null);
            // Matches the Unit attribute written for MemoryCapacity; ReadFromFile ignores it.
            memoryNode.SetAttribute(Unit, "MB");
            memoryNode.InnerText = objectToWrite.VideoMemoryInMB.ToString();
            parentNode.AppendChild(memoryNode);

            return new Status();
        }

        #endregion
    }

}
