using System;
using System.IO;
using Microsoft.UltraCam.Core.Managed;
using Xunit;

namespace ManagedCore.Tests
{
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
