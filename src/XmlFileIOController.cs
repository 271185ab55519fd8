using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Runtime.Serialization;

namespace Microsoft.UltraCam.Core.Managed
{
    /// <summary>
    /// Xml File IO Controller class template responsible for 
    /// high level Xml operations. 
    /// </summary>
    public static class XmlFileIOControllerHelpers
    {
        /// <summary>
        /// Wraps the Data Contract in an Xml Node and returns it.
        /// </summary>
        /// <remarks>
        /// Assumes that the type supports a Data Contract serialization/deserialization.
        /// </remarks>
        /// <param name="objectToSerialize">The parameter object</param>
        /// <returns>The wrapped data oclument.</returns>
        public static XmlNode DataContractToXmlNode(Object objectToSerialize)
        {
            // The serializer is built from the runtime type, so a derived object is written under
            // its own contract rather than the declared type's. A null argument throws here.
            DataContractSerializer dataSerializer = new DataContractSerializer(objectToSerialize.GetType());

            MemoryStream memStream = new MemoryStream();
            XmlTextWriter xmlWriter = new XmlTextWriter(memStream, Encoding.UTF8);
            xmlWriter.WriteStartDocument();

            dataSerializer.WriteObject(memStream, objectToSerialize);

            memStream = (MemoryStream)xmlWriter.BaseStream;

            XmlDocument xmlDocument = new XmlDocument();
            // The stream is rewound before loading, otherwise the reader would start at its end.
            memStream.Position = 0;

            XmlTextReader xmlReader = new XmlTextReader(memStream, XmlNodeType.Document, null);
            xmlDocument.Load(xmlReader);

            // The document's last child is its last top-level node, the serialized root element,
            // so no XML declaration is returned. The node still belongs to xmlDocument, and adding
            // it to another document needs ImportNode first.
            return xmlDocument.LastChild;
        }

        /// <summary>
        /// Unwraps the node and return the wrapped Data Contract.
        /// </summary>
        /// <remarks>
        /// Assumes that the type supports a Data Contract serialization/deserialization.
        /// </remarks>
        /// <param name="nodeToDesirialize">The parameter object</param>
        /// <param name="type">Valid Data Contract Type</param>
        /// <returns>The unwrapped data object.</returns>
        public static Object XmlNodeToDataContract(XmlNode nodeToDesirialize, Type type)
        {
            DataContractSerializer dataSerializer = new DataContractSerializer(type);
            // Reading starts at the node itself, so the node must be the contract's root element,
            // like the one DataContractToXmlNode returns.
            return dataSerializer.ReadObject(new XmlNodeReader(nodeToDesirialize));
        }

        /// <summary>
        /// A special tag indicating descendant search.
        /// </summary>
        public static string DESCENDANT_TAG = "descendant::"; //do not make const; looks like a bug in ndoc3 then

        /// <summary>
        /// Extends XmlDocument default behavior.
        /// </summary>
        /// <param name="containingNode">The XmlNode containing the XmlElement you are looking for.</param>
        /// <param name="tag">The single XmlElement you are looking for.</param>
        /// <param name="descendantSearch">Use <c>true</c> to indicate descendant search in all child nodes.</param>
        /// <returns>The requested XmlNode or else <c>null</c> .</returns>
        public static XmlNode SelectSingleNode(XmlNode containingNode, string tag, bool descendantSearch = false)
        {
            if (descendantSearch)
            {
                // The prefix turns tag into an XPath descendant axis. Example: "Camera" becomes
                // "descendant::Camera" and matches at any depth below the node, while without the
                // prefix only direct children match. For a path like "A/B", only the first step
                // gets the axis. DESCENDANT_TAG is a public field that is not readonly, so
                // assigning it changes every search here.
                return containingNode.SelectSingleNode(DESCENDANT_TAG + tag);
            }
            else
            {
                return containingNode.SelectSingleNode(tag);
            }
        }

        /// <summary>
        /// Extends XmlDocument default behavior.
        /// </summary>
        /// <param name="status">A valid status object altered in case of error.</param>
        /// <param name="containingNode">The XmlNode containing the XmlElement you are looking for.</param>
        /// <param name="tag">The single XmlElement you are looking for.</param>
        /// <param name="descendantSearch">Use <c>true</c> to indicate descendant search in all child nodes.</param>
        /// <returns>The requested XmlNode or else <c>null</c> with an altered Status object..</returns>
        public static XmlNode SelectSingleNode(ref Status status, XmlNode containingNode, string tag, bool descendantSearch)
        {
            try
            {
                // A null result and an exception, for example from an invalid XPath, are both
                // recorded in status, and null is returned without throwing.
                XmlNode node = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, tag, descendantSearch);
                if (node == null)
                {
                    XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, tag);
                }
                return node;
            }
            catch (Exception ex)
            {
                // The exception text is added before the tag error, so one failed lookup leaves
                // two errors.
                status.AddError(ex.Message);
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, tag);
            }
            return null;
        }

        /// <summary>
        /// Extends XmlDocument default behavior.
        /// </summary>
        /// <param name="document">The XmlDocument containing the XmlElement you are looking for.</param>
        /// <param name="tag">The single XmlElement you are looking for.</param>
        /// <param name="descendantSearch">Use <c>true</c> to indicate descendant search in all child nodes.</param>
        /// <returns>The requested XmlNode or else <c>null</c> .</returns>
        public static XmlNode SelectSingleNode(XmlDocument document, string tag, bool descendantSearch)
        {
            if (descendantSearch)
            {
                return document.SelectSingleNode(DESCENDANT_TAG + tag);
            }
            else
            {
                return document.SelectSingleNode(tag);
            }
        }

        /// <summary>
        /// Extends XmlDocument default behavior.
        /// </summary>
        /// <param name="status">A valid status object altered in case of error.</param>
        /// <param name="document">The XmlDocument containing the XmlElement you are looking for.</param>
        /// <param name="tag">The single XmlElement you are looking for.</param>
        /// <param name="descendantSearch">Use <c>true</c> to indicate descendant search in all child nodes.</param>
        /// <returns>The requested XmlNode or else <c>null</c> with an altered Status object..</returns>
        public static XmlNode SelectSingleNode(ref Status status, XmlDocument document, string tag, bool descendantSearch)
        {
            try
            {
                XmlNode node = XmlFileIOControllerHelpers.SelectSingleNode(document, tag, descendantSearch);
                if (node == null)
                {
                    XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, tag);
                }
                return node;
            }
            catch (Exception ex)
            {
                status.AddError(ex.Message);
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, tag);
            }
            return null;
        }

        /// <summary>
        /// Extends XmlDocument default behavior.
        /// </summary>
        /// <param name="node">The XmlNode containing the XmlElement(s) you are looking for.</param>
        /// <param name="tag">The XmlElement(s) you are looking for.</param>
        /// <param name="descendantSearch">Use <c>true</c> to indicate descendant search in all child nodes.</param>
        /// <returns>The requested XmlNodeList or else <c>null</c> .</returns>
        public static XmlNodeList SelectNodes(XmlNode node, string tag, bool descendantSearch = false)
        {
            if (descendantSearch)
            {
                return node.SelectNodes(DESCENDANT_TAG + tag);
            }
            else
            {
                return node.SelectNodes(tag);
            }
        }

        /// <summary>
        /// Extends XmlDocument default behavior.
        /// </summary>
        /// <param name="status">A valid status object altered in case of error.</param>
        /// <param name="node">The XmlNode containing the XmlElement(s) you are looking for.</param>
        /// <param name="tag">The XmlElement(s) you are looking for.</param>
        /// <param name="descendantSearch">Use <c>true</c> to indicate descendant search in all child nodes.</param>
        /// <returns>The requested XmlNodeList or else <c>null</c> with an altered Status object..</returns>
        public static XmlNodeList SelectNodes(ref Status status, XmlNode node, string tag, bool descendantSearch)
        {
            try
            {
                XmlNodeList nodes = XmlFileIOControllerHelpers.SelectNodes(node, tag, descendantSearch);
                // Only a null list is reported as a missing tag. A returned list with no nodes
                // passes without an error.
                if (nodes == null)
                {
                    XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, tag);
                }
                return nodes;
            }
            catch (Exception ex)
            {
                status.AddError(ex.Message);
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, tag);
            }
            return null;
        }

        /// <summary>
        /// Extends XmlDocument default behavior.
        /// </summary>
        /// <param name="document">The document containing the XmlElement(s) you are looking for.</param>
        /// <param name="tag">The XmlElement(s) you are looking for.</param>
        /// <param name="descendantSearch">Use <c>true</c> to indicate descendant search in all child nodes.</param>
        /// <returns>The requested XmlNodeList or else <c>null</c> .</returns>
        public static XmlNodeList SelectNodes(XmlDocument document, string tag, bool descendantSearch)
        {
            if (descendantSearch)
            {
                return document.SelectNodes(DESCENDANT_TAG + tag);
            }
            else
            {
                return document.SelectNodes(tag);
            }
        }

        /// <summary>
        /// Extends XmlDocument default behavior.
        /// </summary>
        /// <param name="status">A valid status object altered in case of error.</param>
        /// <param name="document">The document containing the XmlElement(s) you are looking for.</param>
        /// <param name="tag">The XmlElement(s) you are looking for.</param>
        /// <param name="descendantSearch">Use <c>true</c> to indicate descendant search in all child nodes.</param>
        /// <returns>The requested XmlNodeList or else <c>null</c> with an altered Status object..</returns>
        public static XmlNodeList SelectNodes(ref Status status, XmlDocument document, string tag, bool descendantSearch)
        {
            try
            {
                XmlNodeList nodes = XmlFileIOControllerHelpers.SelectNodes(document, tag, descendantSearch);
                if (nodes == null)
                {
                    XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, tag);
                }
                return nodes;
            }
            catch (Exception ex)
            {
                status.AddError(ex.Message);
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, tag);
            }
            return null;
        }

        /// <summary>
        /// Sets a Status object in case XmlElement can't be found.
        /// </summary>
        /// <param name="status">A valid status object altered in case of error.</param>
        /// <param name="tag">The single XmlElement you are looking for.</param>
        public static void SetParsingTagFailed(ref Status status, string tag)
        {
            string message = "Error while parsing Xml Tag.";
            message += " Detail: Cannot find <";
            message += tag;
            message += ">";
            // Example: the tag "Camera" gives "Error while parsing Xml Tag. Detail: Cannot find
            // <Camera>".
            status.AddError(message);
        }

        /// <summary>
        /// Sets a Status object in case XmlElement's value can't be read.
        /// </summary>
        /// <param name="status">A valid status object altered in case of error.</param>
        /// <param name="valueName">The single XmlElement you are looking for.</param>
        /// <param name="value">The invalid value of the XmlElement.</param>
        public static void SetParsingValueFailed(ref Status status, string valueName, string value)
        {
            string message = "Error while parsing Value in Xml Tag.";
            message += " Detail: Invalid value for <";
            message += valueName;
            message += ">: ";
            // ": " and the value are appended even when the value is null or empty. Example: name
            // "Width" with value "abc" gives "... Invalid value for <Width>: abc".
            message += value;
            status.AddError(message);
        }

        /// <summary>
        /// Sets a Status object in case XmlAttribute can't be read.
        /// </summary>
        /// <param name="status">A valid status object altered in case of error.</param>
        /// <param name="nodeTag">The parent nodes' elements tag.</param>
        /// <param name="attributeName">The single XmlAttribute you are looking for.</param>
        /// <param name="value">The invalid value of the XmlAttribute.</param>
        public static void SetParsingAttributeFailed(ref Status status, string nodeTag, string attributeName, string value)
        {
            string message = "Error while parsing Attribute in Xml Tag.";
            message += " Detail: Invalid value for <";
            message += attributeName;
            message += "> in <";
            message += nodeTag;
            message += ">";
            // The value part is left out when it is null or empty. Example: attribute "version" in
            // "XmlFile" with value "x" gives "Error while parsing Attribute in Xml Tag. Detail:
            // Invalid value for <version> in <XmlFile>: x".
            if (!String.IsNullOrEmpty(value))
            {
                message += ": ";
                message += value;
            }
            status.AddError(message);
        }
    }

    /// <summary>
    /// Xml File IO Controller class template responsible for 
    /// high level Xml operations. 
    /// </summary>
    /// <typeparam name="DataType">The expected Xml data type.</typeparam>
    /// <typeparam name="ImportExportXmlType">The deserializer.</typeparam>
    public class XmlFileIOController<DataType, ImportExportXmlType> : IXmlFileIOController<DataType, ImportExportXmlType>
        where ImportExportXmlType : IXmlIO<DataType>
    {
        /// <summary>
        /// Constructor for default behavior having root element 'xml..'.
        /// </summary>
        /// <param name="fileType">The promised Xml file type.</param>
        /// <param name="currentVersion">The most current Xml file version.</param>
        /// <param name="oldestVersionSupported">The oldest version supported.</param>
        /// <param name="creator">The initial creator of the file.</param>
        public XmlFileIOController(string fileType, int currentVersion, int oldestVersionSupported, string creator)
        {
            this.m_CurrentVersion = currentVersion;
            this.m_OldestVersionSupported = oldestVersionSupported;
            this.m_FileType = fileType;
            this.m_Creator = creator;
            // The root name must be the same for writing and reading, because ReadFromFile looks
            // for the root element by this name.
            this.m_RootElementName = XmlFileIOController<DataType, ImportExportXmlType>.ROOT_ELEMENT_TAG;
        }

        /// <summary>
        /// Constructor for behavior having custom root element.
        /// </summary>
        /// <param name="fileType">The promised Xml file type.</param>
        /// <param name="currentVersion">The most current Xml file version.</param>
        /// <param name="oldestVersionSupported">The oldest version supported.</param>
        /// <param name="creator">The initial creator of the file.</param>
        /// <param name="rootElementName">Custom root element name.</param>
        public XmlFileIOController(string fileType, int currentVersion, int oldestVersionSupported, string creator, string rootElementName)
        {
            this.m_CurrentVersion = currentVersion;
            this.m_FileType = fileType;
            this.m_Creator = creator;
            this.m_RootElementName = rootElementName;
            this.m_OldestVersionSupported = oldestVersionSupported;
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// @brief Writes object to file. If file exits, it will be overwritten. This file access is not synchronized!
        /// @return Status
        public Status WriteToFile(string absolutePath, DataType objectToWrite, ImportExportXmlType serializer)
        {
            Status status = new Status();
            try
            {
                XmlDocument document = new XmlDocument();

                // The declaration is appended before the root because XmlDocument allows a
                // declaration only as the first node.
                XmlDeclaration adaptor = document.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                XmlElement root = document.CreateElement(this.m_RootElementName);
                // These three root attributes are what ReadFromFile checks: version against the
                // supported range, type for an exact match, and creator optionally.
                root.SetAttribute(XmlFileIOController<DataType, ImportExportXmlType>.FILE_VERSION_TAG, this.m_CurrentVersion.ToString());
                root.SetAttribute(XmlFileIOController<DataType, ImportExportXmlType>.FILE_TYPE_TAG, this.m_FileType.ToString());
                root.SetAttribute(XmlFileIOController<DataType, ImportExportXmlType>.FILE_CREATOR_TAG, this.m_Creator);

                document.AppendChild(adaptor);
                document.AppendChild(root);

                // The serializer fills the root element in place, and its status is merged into
                // the one returned.
                status.Add(serializer.WriteToFile(objectToWrite, root));

                // Save overwrites an existing file. Failures such as a missing directory or denied
                // access end in the catch below and come back in the status.
                document.Save(absolutePath);
            }
            catch (Exception ex)
            {
                status.AddError(ComponentType.LIB_COMMON, Error.ERROR_XML_FILE.code, ex.Message);
            }
            return status;
        }


        /////////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// @brief Reads Xml file.
        /// @return Status
        public Status ReadFromFile(string absolutePath, ref DataType objectToRead, ImportExportXmlType deserializer, ref string fileCreator)
        {
            // Failures, including I/O and parse errors, are caught and returned as errors in this
            // status rather than thrown.
            Status status = new Status();
            try
            {
                XmlDocument document = new XmlDocument();
                // With no resolver, the load does not fetch external DTDs or entities that the
                // file references.
                document.XmlResolver = null;

                document.Load(absolutePath);

                // This is a non-descendant search, so the root element must be the document
                // element itself. A missing root adds two errors: the tag error from the helper
                // and the header error below.
                XmlNode root = XmlFileIOControllerHelpers.SelectSingleNode(ref status, document, this.m_RootElementName, false);

                if (root == null)
                {
                    status.AddError(ComponentType.LIB_COMMON, Error.ERROR_XML_FILE.code, "No file header found. This file is no valid UM file.");
                }
                else
                {
                    XmlAttributeCollection attributeCol = root.Attributes;

                    XmlAttribute attribute = (XmlAttribute)attributeCol.GetNamedItem(XmlFileIOController<DataType, ImportExportXmlType>.FILE_VERSION_TAG);
                    if (attribute == null)
                    {
                        status.AddError(ComponentType.LIB_COMMON, Error.ERROR_XML_FILE.code, "No version info found. This file is no valid UM file.");
                    }
                    else
                    {
                        XmlAttribute attributeType = (XmlAttribute)attributeCol.GetNamedItem(XmlFileIOController<DataType, ImportExportXmlType>.FILE_TYPE_TAG);
                        // The type must match exactly, case included, and a missing type attribute
                        // counts as a mismatch.
                        if (attributeType == null || attributeType.Value != this.m_FileType)
                        {
                            status.AddError(ComponentType.LIB_COMMON, Error.ERROR_XML_FILE.code, "FileType mismatch. This file is no valid UM file.");
                        }
                        else
                        {
                            // A non-numeric version makes int.Parse throw, and the catch below
                            // turns that into an ERROR_XML_FILE status.
                            int fileVersion = int.Parse(attribute.Value);
                            // Both bounds are inclusive. Example: oldest 2 and current 5 accept
                            // versions 2 to 5 and reject 1 and 6.
                            if (fileVersion < this.m_OldestVersionSupported || fileVersion > this.m_CurrentVersion)
                            {
                                status.AddError(ComponentType.LIB_COMMON, Error.ERROR_XML_FILE.code, "File version '" + fileVersion.ToString() + "' is not supported. File version must not be below '" + this.m_OldestVersionSupported.ToString() + "' or higher than '" + this.m_CurrentVersion + "'.");
                            }
                            else
                            {
                                XmlAttribute adaptorAttribute = (XmlAttribute)attributeCol.GetNamedItem(XmlFileIOController<DataType, ImportExportXmlType>.FILE_CREATOR_TAG);
                                // fileCreator keeps the caller's value when the file has no
                                // creator attribute.
                                if (adaptorAttribute != null)
                                {
                                    fileCreator = adaptorAttribute.Value;
                                }

                                // The deserializer gets the file's own version, which may be older
                                // than m_CurrentVersion. objectToRead is never reassigned here, so
                                // the deserializer has to fill the given object.
                                status.Add(deserializer.ReadFromFile(objectToRead, root, fileVersion));
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                status.AddError(ComponentType.LIB_COMMON, Error.ERROR_XML_FILE.code, ex.Message);
            }
            return status;
        }

        /// <summary>
        /// Root element name.
        /// </summary>
        private static string ROOT_ELEMENT_TAG = "XmlFile";
        /// <summary>
        /// File version attribute name.
        /// </summary>
        private static string FILE_VERSION_TAG = "version";
        /// <summary>
        /// Creator attribute name.
        /// </summary>
        private static string FILE_CREATOR_TAG = "creator";
        /// <summary>
        /// File type attribute name.
        /// </summary>
        private static string FILE_TYPE_TAG = "type";
        /// <summary>
        /// Name of the root element in use.
        /// </summary>
        private string m_RootElementName;
        /// <summary>
        /// Creator name.
        /// </summary>
        private string m_Creator;
        /// <summary>
        /// Oldest file version supported.
        /// </summary>
        private int m_OldestVersionSupported;
        /// <summary>
        /// Latest file version supported.
        /// </summary>
        private int m_CurrentVersion;
        /// <summary>
        ///  Promised file type.
        /// </summary>
        private string m_FileType;
    }
}
