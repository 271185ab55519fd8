/*
 * Maps a ComputerInformation object to and from a flat sequence of XML child elements under a
 * given node, and hands each nested processor entry to InfoProcessorXmlIO. ReadFromFile looks up
 * each expected element by name and copies its text into the object. It stops at the first missing
 * element or unparsable value and returns a Status that describes it. WriteToFile appends the same
 * elements to the parent node in the same order, then a ProcessorList element with one Processor
 * child per processor. The text WriteToFile produces for the numeric and Boolean fields is in the
 * form the TryParse calls in ReadFromFile accept.
 */
using System.Xml;

namespace Microsoft.UltraCam.Core.Managed.SystemInformation
{
    /// <summary>
    /// Holds no state between calls: each call builds its own Status and helper objects, so one
    /// instance can serve any number of calls.
    /// </summary>
    internal class ComputerInformationXmlIO : IXmlIO<ComputerInformation>
    {
        #region Constants

        /// <summary>
        /// These element names are shared by reading and writing. Renaming one changes the file
        /// format in both directions and makes files written earlier unreadable, because
        /// ReadFromFile treats every scalar element as required.
        /// </summary>
        private const string Name = "Name";
        private const string User = "User";
        private const string Domain = "Domain";
        private const string WorkGroup = "Workgroup";
        private const string Manufacturer = "Manufacturer";
        private const string Model = "Model";
        private const string SystemType = "SystemType";
        private const string NumberOfCores = "NumberOfCores";
        private const string IsPseudo = "IsPseudo";

        private const string ProcessorList = "ProcessorList";
        private const string Processor = "Processor";

        #endregion Constants

        #region Public Methods

        /// <summary>
        /// Fields are set as they are read, so on a failure objectToRead keeps the values read
        /// before it. For example, a missing Domain element leaves ComputerName, UserName and
        /// Workgroup set and every field after it untouched. documentVersion is only passed on to
        /// the processor reader.
        /// </summary>
        public Status ReadFromFile(ComputerInformation objectToRead, XmlNode containingNode, int documentVersion)
        {
            Status status = new Status();
            
            XmlNode childnode;

            childnode = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, Name);
            if (childnode == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, Name);
                return status;
            }
            objectToRead.ComputerName = childnode.InnerText;

            childnode = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, User);
            if (childnode == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, User);
                return status;
            }
            objectToRead.UserName = childnode.InnerText;

            childnode = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, WorkGroup);
            if (childnode == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, WorkGroup);
                return status;
            }
            objectToRead.Workgroup = childnode.InnerText;

            childnode = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, Domain);
            if (childnode == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, Domain);
                return status;
            }
            objectToRead.Domain = childnode.InnerText;

            childnode = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, Manufacturer);
            if (childnode == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, Manufacturer);
                return status;
            }
            objectToRead.Manufacturer = childnode.InnerText;

            childnode = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, Model);
            if (childnode == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, Model);
                return status;
            }
            objectToRead.Model = childnode.InnerText;

            childnode = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, SystemType);
            if (childnode == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, SystemType);
                return status;
            }
            objectToRead.SystemType = childnode.InnerText;

            childnode = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, NumberOfCores);
            if (childnode == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, NumberOfCores);
                return status;
            }
            uint numberOfCores;
            // TryParse rejects negatives, fractions and values above uint.MaxValue, so "-1" or
            // "4.5" produces a value error instead of a stored count.
            if (uint.TryParse(childnode.InnerText, out numberOfCores))
            {
                objectToRead.NumberOfCores = numberOfCores;
            }
            else
            {
                XmlFileIOControllerHelpers.SetParsingValueFailed(ref status, NumberOfCores, childnode.InnerText);
                return status;
            }
            childnode = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, IsPseudo);
            if (childnode == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, IsPseudo);
                return status;
            }
            bool isPseudo;
            // bool.TryParse accepts "True" and "False" in any letter case, which covers the text
            // bool.ToString writes in WriteToFile.
            if (bool.TryParse(childnode.InnerText, out isPseudo))
            {
                objectToRead.IsPseudoNumberOfCores = isPseudo;
            }
            else
            {
                XmlFileIOControllerHelpers.SetParsingValueFailed(ref status, IsPseudo, childnode.InnerText);
                return status;
            }

            // The ProcessorList element is required when reading; WriteToFile writes it, empty
            // when there are no processors.
            childnode = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, ProcessorList);
            if (childnode == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, ProcessorList);
                return status;
            }

            // Only Processor children of ProcessorList are taken, in document order. An empty list
            // element yields no processors and a successful Status.
            XmlNodeList processorNodes = XmlFileIOControllerHelpers.SelectNodes(childnode, Processor);
            if (processorNodes != null)
            {
                foreach (XmlNode processorNode in processorNodes)
                {
                    // A fresh InfoProcessor is made per node, so each added entry is a separate
                    // object.
                    InfoProcessor processorInfo = new InfoProcessor();
                    InfoProcessorXmlIO processorInfoXmlIO = new InfoProcessorXmlIO();

                    // Merging the child Status into this one makes the returned Status carry the
                    // processor reader's tag or value error.
                    status.Add(processorInfoXmlIO.ReadFromFile(processorInfo, processorNode, documentVersion));

                    // Processors read before a failing one stay in objectToRead.Processors, and
                    // the failing one is not added. Entries are appended, so items already in the
                    // list are kept alongside the new ones.
                    if (!status.HasError())
                    {
                        objectToRead.Processors.Add(processorInfo);
                    }
                    else
                    {
                        return status;
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Creates every element through the parent's owner document so it can be appended there,
        /// and appends them in the order ReadFromFile reads them. The returned Status only carries
        /// errors from the processor writer.
        /// </summary>
        public Status WriteToFile(ComputerInformation objectToWrite, XmlNode parentNode)
        {
            Status status = new Status();

            XmlNode newNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, Name, null);
            newNode.InnerText = objectToWrite.ComputerName;
            parentNode.AppendChild(newNode);

            newNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, User, null);
            newNode.InnerText = objectToWrite.UserName;
            parentNode.AppendChild(newNode);

            newNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, WorkGroup, null);
            newNode.InnerText = objectToWrite.Workgroup;
            parentNode.AppendChild(newNode);

            newNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, Domain, null);
            newNode.InnerText = objectToWrite.Domain;
            parentNode.AppendChild(newNode);

            newNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, Manufacturer, null);
            newNode.InnerText = objectToWrite.Manufacturer;
            parentNode.AppendChild(newNode);

            newNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, Model, null);
            newNode.InnerText = objectToWrite.Model;
            parentNode.AppendChild(newNode);

            newNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, SystemType, null);
            newNode.InnerText = objectToWrite.SystemType;
            parentNode.AppendChild(newNode);

            newNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, NumberOfCores, null);
            // The count is written as plain decimal digits, the form uint.TryParse in ReadFromFile
            // accepts.
            newNode.InnerText = objectToWrite.NumberOfCores.ToString();
            parentNode.AppendChild(newNode);

            newNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, IsPseudo, null);
            newNode.InnerText = objectToWrite.IsPseudoNumberOfCores.ToString();
            parentNode.AppendChild(newNode);

            // The processor list is written whenever it is non-null, also when it is empty, because
            // ReadFromFile requires it.
            if (objectToWrite.Processors != null)
            {
                // Unlike the scalar fields, the processors are nested: one ProcessorList element,
                // then one Processor element per entry. This is the layout ReadFromFile selects.
                XmlNode processorList = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, ProcessorList, null);
                parentNode.AppendChild(processorList);

                foreach (InfoProcessor processorInfo in objectToWrite.Processors)
                {
                    newNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, Processor, null);
                    // The Processor element is attached before its children are written, so on an
                    // error it stays in the tree with whatever the processor writer had added.
                    processorList.AppendChild(newNode);
                    InfoProcessorXmlIO processorInfoXmlIO = new InfoProcessorXmlIO();

                    status.Add(processorInfoXmlIO.WriteToFile(processorInfo, newNode));

                    // Stops at the first failing processor, and later processors are not written.
                    if (status.HasError())
                    {
                        return status;
                    }
                }
            }

            return status;
        }

        #endregion Public Methods
    }
}
