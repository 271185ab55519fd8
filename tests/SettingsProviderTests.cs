using System;
using System.Configuration;
using System.IO;
using Microsoft.UltraCam.Core.Managed;
using Xunit;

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

    [SettingsProvider(typeof(FolderSettingsProvider))]
    public class ViewerSettings : ApplicationSettingsBase
    {
        [UserScopedSetting]
        [DefaultSettingValue("blue")]
        public string Color
        {
            get { return (string)this["Color"]; }
            set { this["Color"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("3")]
        [SettingsManageability(SettingsManageability.Roaming)]
        public int Count
        {
            get { return (int)this["Count"]; }
            set { this["Count"] = value; }
        }
    }

    public class SettingsProviderTests
    {
        public SettingsProviderTests()
        {
            FolderSettingsProvider.Folder = TestFolder.Create();
            FolderSettingsProvider.RoamingName = "roaming";
        }

        [Fact]
        public void SavedSettingsSplitIntoLocalAndRoamingFiles()
        {
            var settings = new ViewerSettings();
            Assert.Equal("blue", settings.Color);
            Assert.Equal(3, settings.Count);
            settings.Color = "green";
            settings.Count = 9;
            settings.Save();

            string local = File.ReadAllText(Path.Combine(FolderSettingsProvider.Folder, "local", "user.config"));
            string roaming = File.ReadAllText(Path.Combine(FolderSettingsProvider.Folder, "roaming", "user.config"));
            Assert.Contains("<Color>green</Color>", local);
            Assert.DoesNotContain("Count", local);
            Assert.Contains("<Count>9</Count>", roaming);

            var reloaded = new ViewerSettings();
            Assert.Equal("green", reloaded.Color);
            Assert.Equal(9, reloaded.Count);
        }

        [Fact]
        public void EqualLocationsThrow()
        {
            FolderSettingsProvider.RoamingName = "local";
            Assert.Throws<ArgumentException>(() => new FolderSettingsProvider());
        }
    }
}
