using System;
using System.IO;
using System.Xml;
using System.Threading;
using System.Reflection;
using System.Xml.Serialization;
using System.Security.Principal;
using System.Security.AccessControl;


namespace Microsoft.UltraCam.Core.Managed
   {
   /// <summary>
   /// Base for configuration sections: each derived type is serialized as one child element, named
   /// after the class, under a shared root in one XML file.
   /// </summary>
   public abstract class ConfigFileManager : IDisposable
      {
      #region Member attributes
      private const string FileRoot = "configuration";
      private FileSystemWatcher m_Watcher;
      private Mutex m_Mutex;
      private bool m_Disposed = false;

      // note that size of UK file changes in terms of nr of members as time passes. 
      // Until we have a clear format specification we cannot be so picky about the entire file content until it has become more stabilized
      private int m_OldestFileVersionSupported;
      /// <summary>
      /// Relative default, resolved against the current directory at use.
      /// </summary>
      private string ConfigurationFileName = "UMSystem.config";
      private string m_NodeName = "empty";

      #region Constants

      private const string FILE_VERSION_TAG = "version", FILE_CREATOR_TAG = "creator", FILE_TYPE_TAG = "type";

      #endregion

      #endregion

      #region Constructors

      protected ConfigFileManager()
         {
         }

      #endregion

      #region Public Methods

      public void Dispose()
         {
         if (!m_Disposed)
            {
            // Delete watcher object if it exists
            if (m_Watcher != null) m_Watcher.Dispose();
            if (m_Mutex != null) m_Mutex.Close();
            m_Disposed = true;

            // Take yourself off the FinalizeQueue to prevent finalization code for this object from executing a second time.
            GC.SuppressFinalize(this);
            }
         }

      /// <summary>
      /// Initializes the configuration section.
      /// - Loads its members with information found in the configuration file
      /// - If no matching portion is found in the configuration file, the member details are added to the configuration file
      /// </summary>
      /// <param name="automaticUpdate">Whether or not the members must be reloaded when the configuration file changes.</param>
      /// <param name="oldestVersionSupported">Oldest supported version of the configuration file</param>
      /// <returns>Whether or not the data without error was retrieved from the configuration file and used to initialize the section</returns>
      public bool InitConfigSection(bool automaticUpdate, int oldestVersionSupported)
         {
         bool configSectionDataValid = true;
         CreateMutex();

         // Save the properties of the section in variables so it can be used for the rest of this function
         m_OldestFileVersionSupported = oldestVersionSupported;
         try
            {
            // Save section name without namespace
            string sectionName = this.GetType().ToString();
            // The element name is the class name without its namespace, so two section classes
            // with the same short name share one element.
            m_NodeName = sectionName.Substring(sectionName.LastIndexOf('.') + 1);

            // Try to import section data from the config file	
            bool dataFound = ImportFromFile();
            // A missing section is written out with the current member values as defaults.
            if (dataFound == false)
               {
               // None found, so write configuration file settings of this section to file
               XmlNode sectionNode = ConvertSectionToNode(this);
               AppendNodeToDocument(sectionNode);
               }
            // Subscribe for config file modified events if that option is selected
            if (automaticUpdate == true) SubscribeForFileChangedEvents(new FileSystemEventHandler(FileChangedEventHandler));

            // Runs even when defaults were just written; a false result is returned, not thrown.
            configSectionDataValid = VerifyConfigFileData();
            }
         catch (Exception e)
            {
            // Only the message is kept; the inner exception and its stack trace are lost.
            throw new ConfigFileMngrException("ConfigFileManager: error during InitConfigSection. Details: " + e.Message);
            }
         return configSectionDataValid;
         }

      public bool InitConfigSection(int oldestFileVersionSupported)
         {
         return InitConfigSection(true, oldestFileVersionSupported);
         }

      /// <summary>
      /// Save the members of the configuration section to the configuration file
      /// </summary>
      public void SaveConfiguration()
         {
         XmlNode sectionNode = ConvertSectionToNode(this);
         // Only save configuration file if node is valid
         if (sectionNode != null)
            {
            try
               {
               // Lock the configuration file, so other processes or threads cannot access it
               m_Mutex.WaitOne();
               XmlDocument configFileDoc = LoadConfigFile();
               // The whole file is read, edited and written under the mutex so other sections
               // written by other processes are kept.
               XmlNode currentSectionNode = configFileDoc.SelectSingleNode("configuration/" + m_NodeName);
               if (currentSectionNode == null)
                  {
                  // None found, so append to end of file
                  configFileDoc.SelectSingleNode(FileRoot).AppendChild(configFileDoc.ImportNode(sectionNode, true));
                  }
               else
                  {
                  // Replace the current node of this section, but keep the other config sections
                  configFileDoc.SelectSingleNode(FileRoot).ReplaceChild(configFileDoc.ImportNode(sectionNode, true), currentSectionNode);
                  }
               WriteToConfigFile(configFileDoc);
               }
            catch (Exception e)
               {
               throw new ConfigFileMngrException("ConfigFileManager: error during SaveConfiguration. Details: " + e.Message);
               }
            finally
               {
               // Release lock on the configuration file
               m_Mutex.ReleaseMutex();
               }
            }
         }

      /// <summary>
      /// Set the name of the configuration file. If not set the default file name is used.
      /// </summary>
      /// <param name="name">name of configfile</param>
      public void SetConfigFileName(string name)
         {
         if (!string.IsNullOrEmpty(name))
            {
            try
               { // Use the system independent path version
               // Stored as a full path so the watcher directory and the mutex name stay the same
               // when the current directory changes.
               ConfigurationFileName = Path.GetFullPath(name);
               }
            catch (Exception e)
               {
               throw new ConfigFileMngrException("ConfigFileManager: error during SetConfigFileName. Details: " + e.Message);
               }
            }
         }

      /// <summary>
      /// Subscribe for receiving events when the configuration file changes
      /// </summary>
      /// <param name="FileChangedEventHandler">
      /// The event handler to handle the event
      /// </param>
      public void SubscribeForFileChangedEvents(FileSystemEventHandler FileChangedEventHandler)
         {
         try
         {
         InitFileWatcher();
         // Each call adds one more handler; the watcher itself is created only once.
         m_Watcher.Changed += FileChangedEventHandler;
         m_Watcher.EnableRaisingEvents = true;
         }
         catch (Exception e)
            {
            throw new ConfigFileMngrException("ConfigFileManager: error during SubscribeForFileChangedEvents. Details: " + e.Message);
            }
         }

      /// <summary>
      /// Unsubscribe from file changed events
      /// </summary>
      /// <param name="FileChangedEventHandler">config file changed event handler to unsubscribe from</param>
      public void UnsubscribeForFileChangedEvents(FileSystemEventHandler FileChangedEventHandler)
         {
         if (m_Watcher != null)
            m_Watcher.Changed -= FileChangedEventHandler;
         }

      #endregion

      #region Private Methods

      #region FileChanged handling

      /// <summary>
      /// Event handler that is executed when the configuration file is modified
      /// </summary>
      private void FileChangedEventHandler(object source, FileSystemEventArgs arg)
         {
         // Runs on a watcher thread, so an error here has no caller: it is logged and the members
         // keep their values until the next change.
         try
            {
            ImportFromFile();
            }
         catch (ConfigFileMngrException e)
            {
            Tracer.Error(e, "ConfigFileManager: could not reload the configuration file.");
            }
         }
      #endregion

      #region File creation and modification

      /// <summary>
      /// Updates the section members with configuration data from the configuration file.
      /// </summary>
      /// <returns>Whether required data was found or not</returns>
      private bool ImportFromFile()
         {
         bool dataFound = false;
         try
         {
         m_Mutex.WaitOne();
         XmlDocument configFileDoc = LoadConfigFile();

         // Query the node corresponding to the node of this section.
         XmlNode node = configFileDoc.SelectSingleNode("configuration/" + m_NodeName);
         // Throws when the file has no root element, for example when it does not exist yet and
         // the loaded document is empty.
         XmlAttributeCollection collAttributes = configFileDoc.SelectSingleNode(FileRoot).Attributes;
         XmlAttribute attrVersion = (XmlAttribute)collAttributes.GetNamedItem(FILE_VERSION_TAG);
         if
            (
           attrVersion == null || Convert.ToInt32(attrVersion.Value) < m_OldestFileVersionSupported
            )
            {
            throw new ConfigFileMngrException("Invalid file version of the configuration file");
            }

         if (node != null)
            {
            UpdateSectionMembers(node);
            dataFound = true;
            }
         }
         catch (Exception e)
            {
            throw new ConfigFileMngrException("Error during ImportFromFile. Details: " + e.Message);
            }
         finally
            {
            m_Mutex.ReleaseMutex();
            }
         return dataFound;
         }

      /// <summary>
      /// Loads the configuration data from the given xml node into the calling object.
      /// </summary>
      /// <param name="node">Xml node containing the configuration data</param>
      private void UpdateSectionMembers(XmlNode node)
         {
         if (node != null)
            {
            try
               {
               // Deserialize the node into an object of this type and copy its readable and writable properties
               XmlSerializer serializer = new XmlSerializer(this.GetType());
               // A fresh serializer per call; deserialization builds a separate instance whose
               // public read/write properties are then copied onto this one.
               object obj = serializer.Deserialize(new XmlNodeReader(node));
               PropertyInfo[] piProperties = obj.GetType().GetProperties();

               foreach (PropertyInfo piProperty in piProperties)
                  {
                  // Read-only or write-only properties are skipped and keep their current values.
                  if (piProperty.CanWrite && piProperty.CanRead)
                     {
                     piProperty.SetValue(this, piProperty.GetValue(obj, null), null);
                     }
                  }
               }
            catch (Exception e)
               {
               throw new ConfigFileMngrException("Error during UpdateSectionMembers. Details: " + e.Message);
               }
            }
         }
      #endregion

      #region Config file mutex handling
      /// <summary>
      /// Create a mutex object if it doesn't exist
      /// </summary>
      private void CreateMutex()
         {
         if (m_Mutex == null)
            {
            try
               {
               string nameWithoutExtension = Path.GetFileNameWithoutExtension(ConfigurationFileName);
               bool objectCreated;
               MutexSecurity mutexSecurity = new MutexSecurity();
               // Access for everyone allows processes under other accounts to open the same mutex.
               MutexAccessRule mutexAccessRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);

               mutexSecurity.AddAccessRule(mutexAccessRule);

               // The Global prefix makes the name visible across sessions, so all processes using
               // a file of the same base name share one lock.
               m_Mutex = new Mutex(false, @"Global\UltraMap" + nameWithoutExtension.Trim() + "_Mutex", out objectCreated, mutexSecurity); }
            catch (Exception e)
               {
               throw new ConfigFileMngrException("ConfigFileManager: error during CreateMutex. Details: " + e.Message);
               }
            }
         }
      #endregion

      #region Driver section xml transform methods
      /// <summary>
      /// Converts a section to an XmlNode.
      /// </summary>
      /// <param name="section">Section</param>
      /// <returns>XmlNode string</returns>
      private static XmlNode ConvertSectionToNode(object section)
         {
         XmlNode sectionNode = null;
         if (section != null)
            {
            try
               {
               XmlSerializer serializer = new XmlSerializer(section.GetType());
               // Write the section to a memory stream for correct formatting
               MemoryStream memStream = new MemoryStream();
               // Written with a declaration so the reader loads it as a full document.
               XmlTextWriter writer = new XmlTextWriter(memStream, System.Text.Encoding.UTF8);
               writer.WriteStartDocument();
               serializer.Serialize(writer, section);
               writer.Flush();

               // Copy the necessary information to the XML node
               XmlDocument xmlDoc = new XmlDocument();
               memStream.Position = 0;
               XmlTextReader reader = new XmlTextReader(memStream, XmlNodeType.Document, null);
               xmlDoc.Load(reader);

               // The last child is the serialized element, after the declaration.
               sectionNode = xmlDoc.LastChild;
               reader.Close();
               }
            catch (Exception e)
               {
               throw new ConfigFileMngrException("Error during ConvertSectionToNode. Details: " + e.Message);
               }
            }
         return sectionNode;
         }

      /// <summary>
      /// Appends a node to the end of the current driver xml file.
      /// Only name duplicates are not added.
      /// </summary>
      /// <param name="nodeToAppend">node to be added</param>
      /// <returns>Whether the node was added</returns>
      private bool AppendNodeToDocument(XmlNode nodeToAppend)
         {
         bool nodeAppended = false;
         if (nodeToAppend != null)
            {
            try
               {
               // Lock the file so other processes or threads cannot access it. Release lock in the finally clause
               m_Mutex.WaitOne();

               XmlDocument configFileDoc = LoadConfigFile();
               // Matched by element name, so an existing section is never overwritten here.
               XmlNode currentNode = configFileDoc.SelectSingleNode("configuration/" + nodeToAppend.LocalName);
               if (currentNode == null)
                  {
                  configFileDoc.SelectSingleNode(FileRoot).AppendChild(configFileDoc.ImportNode(nodeToAppend, true));
                  WriteToConfigFile(configFileDoc);
                  nodeAppended = true;
                  }
               }
            catch (Exception e)
               {
               throw new ConfigFileMngrException("Error during AppendNodeToDocument. Details: " + e.Message);
               }
            finally
               {
               m_Mutex.ReleaseMutex();
               }
            }
         return nodeAppended;
         }
      #endregion

      #region Default xml file operations
      /// <summary>
      /// Writes a new file with only the root and its version, type and creator attributes,
      /// replacing any existing file.
      /// </summary>
      public bool CreateConfigFileDocument(int currentVersion, string creator)
         {
         XmlDocument doc = new XmlDocument();
         try
            {
            // Create the necessary xml declaration node
            XmlDeclaration xmlDeclaration = doc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            doc.AppendChild(xmlDeclaration);

            // Create the node for the root element and set its attributes
            XmlElement rootNode = doc.CreateElement(FileRoot);

            rootNode.SetAttribute(FILE_VERSION_TAG, currentVersion.ToString());
            rootNode.SetAttribute(FILE_TYPE_TAG, "Configuration");
            rootNode.SetAttribute(FILE_CREATOR_TAG, creator);

            doc.AppendChild(rootNode);

            // Save Document
            WriteToConfigFile(doc);
            }
         catch (Exception)
            {
            // Failures are reported only as false; the cause is not kept.
            return false;
            }
         return true;
         }

      /// <summary>
      /// Loads and returns the config file document. If the file doesn't exist, a new XmlDocument object is returned.
      /// </summary>
      /// <returns>XmlDocument for the configuration file</returns>
      private XmlDocument LoadConfigFile()
         {
         XmlDocument doc = new XmlDocument();
         try
            {
            // A missing file yields an empty document without a root element.
            if (File.Exists(ConfigurationFileName))
               { // Only load the document if there already is one.
               // Otherwise it is empty
               doc.Load(ConfigurationFileName);
               }
            }
         catch (Exception e)
            {
            throw new ConfigFileMngrException("Error during LoadConfigFile. Details: " + e.Message);
            }
         return doc;
         }

      /// <summary>
      /// Writes the xml document to the configuration file
      /// </summary>
      /// <param name="configFileDocument">configuration file document</param>
      private void WriteToConfigFile(XmlDocument configFileDocument)
         {
         if (configFileDocument != null)
            {
            try
               {
               // Temporarily stop watching the config file because we will write to it here
               if (m_Watcher != null) m_Watcher.EnableRaisingEvents = false;
               configFileDocument.Save(ConfigurationFileName);
               }
            catch (Exception e)
               {
               throw new ConfigFileMngrException("Error during WriteToConfigFile. Details: " + e.Message);
               }
            finally
               {
               if (m_Watcher != null) m_Watcher.EnableRaisingEvents = true;
               }
            }
         }
      #endregion

      #region Watch for config file changed events helper methods
      private void InitFileWatcher()
         {
         if (m_Watcher == null)
            {
            try
               {
               m_Watcher = new FileSystemWatcher();

               // Monitor the configuration file
               m_Watcher.Path = Path.GetDirectoryName(Path.GetFullPath(ConfigurationFileName));
               // Only last-write changes of the one file are reported.
               m_Watcher.NotifyFilter = NotifyFilters.LastWrite;
               m_Watcher.Filter = Path.GetFileName(ConfigurationFileName);
               }
            catch (Exception e)
               {
               throw new ConfigFileMngrException("Error during InitFileWatcher. Details: " + e.Message);
               }
            }
         }
      #endregion

      #endregion

      #region Implementation specific methods

      /// <summary>
      /// Implementation of a function that must be implemened in the derived class to do data verfication beyond the supported version of the file
      /// For example verification of any association between a lookup file and the uckconfig. If the data must absolutely be there this function returns false;
      /// </summary>
      public abstract bool VerifyConfigFileData();
      #endregion



      }
   }
