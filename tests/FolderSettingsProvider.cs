using System.IO;
using Microsoft.UltraCam.Core.Managed;

namespace ManagedCore.Tests
{
    /// <summary>
    /// A caller's provider, with its files under Folder.
    /// </summary>
    public class FolderSettingsProvider : SettingsProviderBase
    {
        public static string Folder;
        public static string RoamingName = "roaming";

        // The test host has no entry assembly to name the application.
        public override string ApplicationName
        {
            get { return "tests"; }
            set { }
        }

        public override string GetLocalSettingsFileLocation()
        {
            return Path.Combine(Folder, "local");
        }

        public override string GetRoamingSettingsFileLocation()
        {
            return Path.Combine(Folder, RoamingName);
        }
    }
}
