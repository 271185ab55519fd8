using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Microsoft.UltraCam.Core.Managed
{
    /// <summary>
    /// Class implements the SettingsProvider to store and load settings to file
    /// </summary>
    public abstract class SettingsProviderBase : SettingsProvider
    {


        /// <summary>
        /// Root definition for xml settings files
        /// </summary>
        private const string CONFIGURATIONROOT = "configuration";

        /// <summary>
        /// Root definition for usersettings within xml settings file
        /// </summary>
        private const string USERSETTINGSROOT = "userSettings";

        /// <summary>
        /// XPATH to settings of xml settings file
        /// </summary>
        private const string FILEROOT = "configuration/userSettings";

        /// <summary>
        /// Filename
        /// </summary>
        private const string SETTINGSFILENAME = "user.config";

        

        /// <summary>
        /// local settings Xml document
        /// </summary>
        private XmlDocument m_LocalSettingsXML;
        
        /// <summary>
        /// Roaming settings xml document
        /// </summary>
        private XmlDocument m_RoamingSettingsXML;

        /// <summary>
        /// Local file name and path
        /// </summary>
        string m_LocalSettingFile;

        /// <summary>
        /// Roaming file name and path
        /// </summary>
        string m_RoamingSettingFile;




        /// <summary>
        /// Defines the path to the local application folder, which stores local settings
        /// </summary>
        public abstract string GetLocalSettingsFileLocation();

        /// <summary>
        /// Defines the path to an folder for roaming applications, which stores roaming settings
        /// </summary>
        /// <returns></returns>
        public abstract string GetRoamingSettingsFileLocation();

        /// <summary>
        /// Constructor inits the settings provider
        /// </summary>
        public SettingsProviderBase()
        {
            // These abstract methods run before the derived class's constructor body. Their
            // overrides must not depend on fields set there.
            this.m_LocalSettingFile = Path.Combine(GetLocalSettingsFileLocation(), SETTINGSFILENAME);
            this.m_RoamingSettingFile = Path.Combine(GetRoamingSettingsFileLocation(), SETTINGSFILENAME);

            // Both paths must differ because each keeps its own document and both are saved. The
            // comparison is case-sensitive, so paths differing only in case pass.
            if (String.Compare(m_LocalSettingFile, m_RoamingSettingFile) == 0)
            {
                throw new ArgumentException("The LocalSettingsFileLocation and the RoamingSettingsFileLocation cannot be the same.");
            }
        }

        /// <summary>
        /// Gets the local settings Xml document from disc or create a new one.
        /// </summary>
        private XmlDocument LocalSettingsXmlDocument
        {
            get
            {
                // The document is loaded once and cached. Later changes to the file on disk are
                // not seen by this instance.
                if (m_LocalSettingsXML == null)
                {
                    m_LocalSettingsXML = LoadDocument(m_LocalSettingFile);
                }
                return m_LocalSettingsXML;
            }
        }

        /// <summary>
        /// Gets the roaming settings Xml document from disc or create a new one.
        /// </summary>
        private XmlDocument RoamingSettingsXmlDocument
        {
            get
            {
                if (m_RoamingSettingsXML == null)
                {
                    // Loaded once and cached, like the local document.
                    m_RoamingSettingsXML = LoadDocument(m_RoamingSettingFile);
                }
                return m_RoamingSettingsXML;
            } 
        }

        /// <summary>
        /// Gets the App name
        /// </summary>
        public override string ApplicationName
        {
            // Entry-assembly name. It throws NullReferenceException when there is no managed entry
            // assembly. The setter ignores values.
            get { return Assembly.GetEntryAssembly().GetName().Name; }
            set { }
        }

        /// <summary>
        /// Loads an Xml document or create a new one
        /// </summary>
        /// <param name="filepath"></param>
        private XmlDocument LoadDocument(string filepath)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(filepath);
            }
            catch (Exception)
            {
                // An existing file that cannot be read now is kept; the next access loads it again.
                if (File.Exists(filepath))
                {
                    throw;
                }
                // A missing file gets a fresh document; nothing is written to disk until
                // SetPropertyValues saves it.
                doc = CreateXmlDocument(filepath);
            }
            return doc;
        }

        /// <summary>
        /// Creates an empty default settings document.
        /// </summary>
        /// <param name="filepath">Destination</param>
        /// <returns>xml document</returns>
        private XmlDocument CreateXmlDocument(string filepath)
        {
            XmlDocument doc = new XmlDocument();

            try
            {
                // Delete old file
                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }
                else if (!Directory.Exists((new FileInfo(filepath).Directory).FullName))
                {
                    // The folder is created here so the later Save can write the file.
                    Directory.CreateDirectory((new FileInfo(filepath).Directory).FullName);
                }

                // Generate xml declaration
                XmlDeclaration xmldecl;
                xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", string.Empty);
                doc.AppendChild(xmldecl);

                // Create root node with inner xmlnode with name userSettings

                XmlNode root = null;
                // This builds the configuration/userSettings structure that FILEROOT selects.
                // Renaming either element requires changing FILEROOT too.
                root = doc.CreateNode(XmlNodeType.Element, SettingsProviderBase.CONFIGURATIONROOT, "");
                root.AppendChild(doc.CreateNode(XmlNodeType.Element, SettingsProviderBase.USERSETTINGSROOT, ""));

                //append root node
                doc.AppendChild(root);
            }
            catch (Exception ex)
            {
                throw new ConfigurationErrorsException("Cannot create settings document for <" + filepath + ">.", ex);
            }
            return doc;
        }

        /// <summary>
        /// Returns the values for the settings of the settings collection
        /// </summary>
        /// <param name="context">not used</param>
        /// <param name="collection">settings collection</param>
        
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
        
            SettingsPropertyValueCollection returnValue = new SettingsPropertyValueCollection();
            foreach (SettingsProperty setting in collection)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(setting);
                // Every value, including defaults, is handed over in serialized string form.
                value.SerializedValue = GetSettingValue(setting);
                returnValue.Add(value);
            }
            return returnValue;
        }

        /// <summary>
        /// Write the setting listed in the setting collection to the corresponding Xml document and store the file.
        /// </summary>
        /// <param name="context">not used</param>
        /// <param name="collection">collection</param>
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            foreach (SettingsPropertyValue setting in collection)
            {
                // All values are written into the documents first, then both files are saved. If
                // the local save throws, the roaming file is not saved.
                SetSettingValue(setting);
            }

            try
            {
                LocalSettingsXmlDocument.Save(m_LocalSettingFile);
            }
            catch (Exception ex)
            {
                throw new ConfigurationErrorsException("Cannot save settings file <" + m_LocalSettingFile + ">.", ex);
            }
            try
            {
                RoamingSettingsXmlDocument.Save(m_RoamingSettingFile);
            }
            catch (Exception ex)
            {
                throw new ConfigurationErrorsException("Cannot save settings file <" + m_RoamingSettingFile + ">.", ex);
            }

        }

        /// <summary>
        /// Initialize settings provider
        /// </summary>
        /// <param name="name"></param>
        /// <param name="config"></param>
        public override void Initialize(string name, NameValueCollection config)
        {
            // The given name is ignored, and ApplicationName is used instead.
            base.Initialize(ApplicationName, config);
        }


        /// <summary>
        /// Returns the Value directly from local or roaming settings file.
        /// </summary>
        /// <param name="setting"></param>
        /// <returns>Value of Setting or Default</returns>
        private string GetSettingValue(SettingsProperty setting)
        {
            string value = "";
            
            try
            {
                if (IsRoamingSetting(setting))
                {
                    // A missing node makes SelectSingleNode return null, and InnerText then
                    // throws. That exception is what selects the default below. Setting names must
                    // be valid XPath element names.
                    value = RoamingSettingsXmlDocument.SelectSingleNode(FILEROOT + "/" + setting.Name).InnerText;
                }
                else
                {
                    value = LocalSettingsXmlDocument.SelectSingleNode(FILEROOT + "/" + setting.Name).InnerText;
                }
            }
            catch (Exception)
            {
              
                if (setting.DefaultValue != null)
                {
                    // A setting with neither a stored value nor a default reads as an empty
                    // string.
                    value = setting.DefaultValue.ToString();
                }
                else
                {
                    value = "";
                }
            }
            return value;
        }

        /// <summary>
        /// Set the setting value to the specified Xml document.
        /// </summary>
        /// <param name="propertyValue"></param>
        private void SetSettingValue(SettingsPropertyValue propertyValue)
        {
            XmlElement settingNode = null;

            try
            {
                // Lookup failures are swallowed, so the setting is then created as a new element.
                if (IsRoamingSetting(propertyValue.Property))
                {
                    settingNode = RoamingSettingsXmlDocument.SelectSingleNode(FILEROOT + "/" + propertyValue.Name) as XmlElement;
                }
                else
                {
                    settingNode = LocalSettingsXmlDocument.SelectSingleNode(FILEROOT + "/" + propertyValue.Name) as XmlElement;
                }
            }
            catch (Exception)
            {
                
            }

            if (settingNode != null)
            {
                // Convert.ToString turns a null serialized value into an empty string.
                settingNode.InnerText = Convert.ToString(propertyValue.SerializedValue);
            }
            else
            {
                // Create New Element
                if (IsRoamingSetting(propertyValue.Property))
                {
                    settingNode = RoamingSettingsXmlDocument.CreateElement(propertyValue.Name);
                    settingNode.InnerText = Convert.ToString(propertyValue.SerializedValue);

                    // A loaded file must contain configuration/userSettings, or SelectSingleNode
                    // returns null and this throws NullReferenceException.
                    RoamingSettingsXmlDocument.SelectSingleNode(FILEROOT).AppendChild(settingNode);
                }
                else  // Local Settings
                {
                    settingNode = LocalSettingsXmlDocument.CreateElement(propertyValue.Name);
                    settingNode.InnerText = Convert.ToString(propertyValue.SerializedValue);

                    // Same precondition as for the roaming document.
                    LocalSettingsXmlDocument.SelectSingleNode(FILEROOT).AppendChild(settingNode); 
                }


            }
        }

        /// <summary>
        /// Returns true if the setting given is a user roaming setting.
        /// </summary>
        /// <param name="settingsProperty">Defines the setting as defined in the project Settings File</param>
        /// <returns></returns>
        private bool IsRoamingSetting(SettingsProperty settingsProperty)
        {
            foreach (System.Collections.DictionaryEntry key in settingsProperty.Attributes)
            {
                // SettingsManageability has the single value Roaming, so the attribute's presence
                // alone marks a setting as roaming.
                if (key.Value is SettingsManageabilityAttribute)
                {
                    return true;
                }
            }
            return false;
        }


    }
}
