using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

using System.Runtime.Serialization;

namespace Microsoft.UltraCam.Core.Managed
{
    /// <summary>
    /// Version controller class is used to control component versioning. For administration purposes the ComponentLoader
    /// can load all components that form the software. The VersionController can be used to check for compatibility
    /// to a given component status.
    /// </summary>
    public class VersionController
    {
        /// <summary>
        /// Constructor of version controller.
        /// On construction a "empty" version controller is created. This means that no component is loaded to form the
        /// software and no comparison list is given yet. Before using the controller you should first call the 
        /// "ReferenceComponents"-setter to insert a list of valid components. After that for a given componentlist you can
        /// get proper information from the Versions-getter.
        /// </summary>
        public VersionController() 
        {
            m_LoadedComponentsList = new Dictionary<string, ComponentVersion>();
            // The reference list starts as an empty array, not null, so Versions can read Length
            // before any reference list is set.
            m_ReferenceComponentsList = new ComponentVersion[0];
            m_CompareCriteria = CompareCriteria.NewerOrEqual;
            m_Initialized = false;
        }


        /// <summary>
        /// Set the criteria of component comparison.
        /// By default it is NewerOrEqual which means that a component of a newer or equal version is ok.
        /// Possible criteria are:
        ///     * Equal - in this case the versions must be equal.
        ///     * Newer - means a component of newer version is wanted.
        ///     * NewerOrEqual - a component of newer or equal version is wanted.
        ///     * Older - a component of older version is wanted.
        ///     * OlderOrEqual - a component of older or equal version is wanted.
        /// </summary>
        public CompareCriteria VersionCompareCriteria 
        {
            get { return m_CompareCriteria; }
            set { m_CompareCriteria = value; }
        }

        /// <summary>
        /// Set a list of reference components. 
        /// A call of compatibility for the match of reference components and loaded components. 
        /// </summary>
        public ComponentVersion[] ReferenceComponents 
        {
            // Assigning null makes the parameterless CheckCompatibility return false, and Versions
            // return the loaded list.
            set { m_ReferenceComponentsList = value; }
        }

        /// <summary>
        /// Get versions of loaded components. 
        /// If a non zero (>= 1) reference list is available the returned assembly list only contains components present in the reference list.
        /// If no reference list is present the current assembly list is returned.
        /// </summary>
        public ComponentVersion[] Versions  
        {
            get {
                    // A non-empty reference list switches the result to one entry per reference
                    // component, with the compatibility set. Without it, the raw loaded list is
                    // returned.
                    if (m_ReferenceComponentsList != null && m_ReferenceComponentsList.Length != 0) return GetCheckedLoadedComponents();
                    else return LoadedComponents;

            }//get
        }

        /// <summary>
        /// Get versions of all loaded components.
        /// </summary>
        public ComponentVersion[] LoadedComponents
        {
            get
            {
                // Both this and GetCheckedLoadedComponents return null, not an empty array, until
                // a Load method has run.
                ComponentVersion[] componentList = null;
                if (m_Initialized)
                {
                    int length = m_LoadedComponentsList.Count;
                    componentList = new ComponentVersion[length];
                    m_LoadedComponentsList.Values.CopyTo(componentList, 0);
                }
                return componentList;
            }//get
        }

        /// <summary>
        /// Get compatibility between two assemblies.
        /// </summary>
        /// <param name="currentComponent">Current component.</param>
        /// <param name="refComponent">Component to check with.</param>
        /// <param name="criteria">Criteria, the encoding is done according to CompareCriteria enumeration</param>
        public static bool CheckCompatibility(ComponentVersion currentComponent, ComponentVersion refComponent, CompareCriteria criteria)
        {           
            Version currVersion = new Version(currentComponent.Version);
            Version refVersion = new Version(refComponent.Version);
            bool ret = false;

            switch (criteria)
            {
                case CompareCriteria.Equal:
                    // Version comparison is field by field, so a version with fewer parts counts
                    // as lower. For example, 1.2 < 1.2.0.
                    ret = (currVersion == refVersion);
                    break;
                case CompareCriteria.Newer:
                    ret = (currVersion > refVersion);
                    break;
                case CompareCriteria.NewerOrEqual:
                    ret = (currVersion >= refVersion);
                    break;
                case CompareCriteria.Older:
                    ret = (currVersion < refVersion);
                    break;
                case CompareCriteria.OlderOrEqual:
                    ret = (currVersion <= refVersion);
                    break;
                // An unknown criteria value reports incompatible.
                default:
                    break;
            }//switch
            return ret;
        }//CheckCompatibility


        public static ComponentVersion GetAssemblyVersion(string name)
        {
            return GetAssemblyVersion(name, AppDomain.CurrentDomain.BaseDirectory);
        }//GetAssemblyVersion

        public static ComponentVersion GetAssemblyVersion(string name, string appBasePath)
        {
            // Returns null when the file is missing or is not a managed assembly, because every
            // exception is swallowed below.
            ComponentVersion version = null;
            //After the vista upgrade, the appBasePath does not have the trailing '\'
            if (!appBasePath.EndsWith("\\")) appBasePath = appBasePath + "\\";
            try
            {
                version = new ComponentVersion(name, AssemblyName.GetAssemblyName( appBasePath + name).Version.ToString());
            }
            catch (Exception)
            {
                //catch the exception and return null.
            }
            return version;
        }//GetAssemblyVersion


        /// <summary>
        /// Load all components. This function loads loaded_components in the applications folder.
        /// </summary>
        public void LoadCurrentComponents() { LoadCurrentComponents(AppDomain.CurrentDomain.BaseDirectory); }
        /// <summary>
        /// Load all loaded_components in a given path
        /// </summary>
        /// <param name="path">A path for loading loaded_components</param>
        public void LoadCurrentComponents(string path)
        {
            try
            {
                // The load replaces everything that was loaded before, not merges with it. If this
                // throws, m_Initialized keeps its previous value while the list is already
                // cleared.
                m_LoadedComponentsList.Clear();

                if (!path.EndsWith("\\")) path = path + "\\";
                
                DirectoryInfo dinfo = new DirectoryInfo(path);
                FileInfo[] dllList = dinfo.GetFiles("*.dll");
                FileInfo[] exeList = dinfo.GetFiles("*.exe");

                // EXEs are added before DLLs. An entry with the same file name cannot occur twice,
                // so the order matters only for the order of values.
                foreach (FileInfo info in exeList)
                {
                    this.CreateComponentsListEntry(info);
                }
                foreach (FileInfo info in dllList)
                {
                    this.CreateComponentsListEntry(info);
                }
                m_Initialized = true;
            }
            catch (Exception ex)
            {
                throw new VersionControllerException("Could not LoadCurrentComponents VersionController. Details: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Loads all components specified in componentsList.
        /// </summary>
        public void LoadComponentsFromList(ComponentVersion[] componentsList)
        {
            try
            {
                m_LoadedComponentsList.Clear();

                DirectoryInfo dinfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);

                foreach (ComponentVersion component in componentsList)
                {
                    // Dictionary.Add throws on a duplicate name, and that becomes a
                    // VersionControllerException with the list partly filled.
                    m_LoadedComponentsList.Add(component.Name, component);
                }

                m_Initialized = true;
            }
            catch (Exception ex)
            {
                throw new VersionControllerException("Could not LoadCurrentComponents VersionController. Details: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Get checked loaded components from reference list. This is intended to retrieve a list of loaded components
        /// that are compatible to a (user defined) reference component list.
        /// </summary>
        /// <returns>Loaded component list matching the reference component list.</returns>
        public ComponentVersion[] GetCheckedLoadedComponents()
        {
            ComponentVersion[] checkedComponents = null;
            if (m_Initialized)
            {
                int length = m_ReferenceComponentsList.Length;
                int i = 0;
                checkedComponents = new ComponentVersion[length];
                // Array.Initialize does nothing for reference-type elements. Every slot is
                // assigned in the loop below.
                checkedComponents.Initialize();

                foreach (ComponentVersion component in m_ReferenceComponentsList)
                {
                    ComponentVersion tmpComponent = null;
                    if (m_LoadedComponentsList.ContainsKey(component.Name))
                    {
                        tmpComponent = m_LoadedComponentsList[component.Name];
                        // The loaded entry is changed in place, so the flag also shows in
                        // LoadedComponents.
                        tmpComponent.IsCompatible = CheckCompatibility(tmpComponent, component, m_CompareCriteria);
                    }
                    else
                    {
                        tmpComponent = new ComponentVersion(component.Name, "0.0.0.0");
                        tmpComponent.IsCompatible = false;
                    }
                    checkedComponents[i++] = tmpComponent;
                }//foreach
            }
            return checkedComponents;
        }//GetCheckedLoadedComponents


        /// <summary>
        /// Checks whether the list of loaded_components is compatible with the given reference list.
        /// </summary>
        public bool CheckCompatibility() 
        {
            // An empty reference list gives true, but a null one gives false.
            bool ret = true;
            if (m_ReferenceComponentsList != null)
            {
                // The loop does not stop at the first failure, so every loaded match gets its
                // IsCompatible flag updated.
                foreach (ComponentVersion component in m_ReferenceComponentsList)
                {
                    if (!CheckComponent(component)) ret = false;
                }
            }
            else
            {
                ret = false;
            }
            return ret;
        }

        //#################  PRIVATE  #################
        /// <summary>
        /// Checks if the loaded version of the assembly conforms the reference version
        /// </summary>
        private bool CheckComponent(ComponentVersion refComponent)
        {
            try
            {
                //compare all loaded_components to reference loaded_components to find matches for ref-version
                if (m_LoadedComponentsList.ContainsKey(refComponent.Name))
                {   //we found a match
                    bool check = CheckCompatibility(m_LoadedComponentsList[refComponent.Name], refComponent, m_CompareCriteria);
                    // Side effect: the loaded entry records the result of the last check made
                    // under m_CompareCriteria.
                    m_LoadedComponentsList[refComponent.Name].IsCompatible = check;
                    return check;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new VersionControllerException("Could not CheckComponent. Details: " + ex.Message, ex.InnerException);
            }

        }//CheckComponent

        /// <summary>
        /// Creates an entry in the component lists. 
        /// </summary>
        /// <param name="finfo">File to have its version checked.</param>
        private void CreateComponentsListEntry(FileInfo finfo)
        {
            try
            {
                // Native DLLs and EXEs throw BadImageFormatException here and are skipped
                // silently. Only managed assemblies are listed.
                Version fileVersion = AssemblyName.GetAssemblyName(finfo.FullName).Version;

                // The key is the file name with its extension, so reference names must include
                // ".dll" or ".exe". Key matching is case-sensitive.
                m_LoadedComponentsList.Add(finfo.Name, new ComponentVersion(finfo.Name, fileVersion.ToString()));
            }
            catch (Exception) {}
        }//CreateComponentsListEntry

        /// <summary>
        /// Values to specify the compatibility criteria between two versions.
        /// </summary> 
        public enum CompareCriteria : int
        {
            Equal = 0,
            Newer = 1,
            NewerOrEqual = 2,
            Older = 3,
            OlderOrEqual = 4
        }//CompareCriteria

        private Dictionary<string, ComponentVersion> m_LoadedComponentsList; // loaded_components empty list
        private ComponentVersion[] m_ReferenceComponentsList;                // loaded_components reference list
        private CompareCriteria m_CompareCriteria;                           //compatibility settings
        private bool m_Initialized;                                          //instance variable to assure initialization before collecting

    }//class VersionController   

    /// <summary>
    /// Class to store data of a single component and its version.
    /// </summary> 
    [DataContract]
    public class ComponentVersion
    {
        /// <summary>
        /// Constructor, creates empty component version.
        /// </summary>
        public ComponentVersion() 
        {
            // The string is "empty" and not null, so a default instance still has a usable name
            // and a version that parses.
            m_Name = "empty";
            m_Version = "0.0.0.0";
        }//Constructor

        /// <summary>
        /// Constructor, constructs a component description with given name and version.
        /// </summary>
        /// <param name="name">Component name.</param>
        /// <param name="version">Component version.</param>
        public ComponentVersion(string name, string version) : this() 
        {
            Name = name;
            Version = version;
            // New entries count as compatible until a check sets the flag to false.
            IsCompatible = true;
        }//Constructor
        

        /// <summary>
        /// Get/SetComponent name.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }//Name get/set


        /// <summary>
        /// Get/Set component version.
        /// </summary>
        public string Version
        {
            get { return m_Version; }
            set { m_Version = value; }
        }//Version get/set


        /// <summary>
        /// Get/Set component compatibility.
        /// True = component is compatible to the reference list.
        /// False = component is not compatible to a reference list. 
        /// </summary>
        public bool IsCompatible
        {
            get { return m_IsCompatible; }
            set { m_IsCompatible = value; }
        }//Compatibility get/set


        //#################  PRIVATE  #################
        /// Component name.
        [DataMember]
        private string m_Name = "empty";
        /// Component version.
        [DataMember]
        private string m_Version = "0.0.0.0";
        [DataMember]
        private bool m_IsCompatible;
        
    
    }//Class ComponentVersion

    /// <summary>
    /// Exceptions thrown by class VersionController.
    /// </summary>
    [Serializable]
    public class VersionControllerException : Exception
    {
        public VersionControllerException() : base() { }
        public VersionControllerException(string message) : base(message) { }
        public VersionControllerException(string message, Exception innerEx) : base(message, innerEx) { }
        protected VersionControllerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }//VersionControllerException

}//namespace
