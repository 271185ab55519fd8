/*
 * Saves and reloads ViewerSettings through FolderSettingsProvider, which places local and roaming
 * user.config files under a fresh folder for each test. The constructor resets the static Folder
 * and RoamingName before every test, because both are static and two tests change them. Covers the
 * split of settings between the two files, a null setting, a broken file, a failing save and equal
 * locations.
 */
using System;
using System.Configuration;
using System.IO;
using Microsoft.UltraCam.Core.Managed;
using Xunit;

namespace ManagedCore.Tests
{
    public class SettingsProviderTests
    {
        public SettingsProviderTests()
        {
            // xUnit builds a new class instance for each test, so every test gets its own folder.
            FolderSettingsProvider.Folder = TestFolder.Create();
            FolderSettingsProvider.RoamingName = "roaming";
        }

        [Fact]
        public void SavedSettingsSplitIntoLocalAndRoamingFiles()
        {
            var settings = new ViewerSettings();
            // Defaults apply while no file exists yet: "blue" and 3.
            Assert.Equal("blue", settings.Color);
            Assert.Equal(3, settings.Count);
            settings.Color = "green";
            settings.Count = 9;
            settings.Save();

            string local = File.ReadAllText(Path.Combine(FolderSettingsProvider.Folder, "local", "user.config"));
            string roaming = File.ReadAllText(Path.Combine(FolderSettingsProvider.Folder, "roaming", "user.config"));
            Assert.Contains("<Color>green</Color>", local);
            // Count is stored only in the roaming file and Color in the local one.
            Assert.DoesNotContain("Count", local);
            Assert.Contains("<Count>9</Count>", roaming);

            var reloaded = new ViewerSettings();
            Assert.Equal("green", reloaded.Color);
            Assert.Equal(9, reloaded.Count);
        }

        [Fact]
        public void SettingWithoutValueIsSaved()
        {
            var settings = new ViewerSettings();
            settings.Color = "green";
            // A null value must not break Save, and the other setting must still read back.
            settings.Recent = null;
            settings.Save();
            Assert.Equal("green", new ViewerSettings().Color);
        }

        [Fact]
        public void UnreadableFileIsKeptAndFailedSaveThrows()
        {
            string local = Path.Combine(FolderSettingsProvider.Folder, "local", "user.config");
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            // The file breaks off after the Color element and cannot be read as XML.
            File.WriteAllText(local, "<configuration><userSettings><Color>red</Color>");
            Assert.Equal("blue", new ViewerSettings().Color);
            // Loading fell back to the default "blue" and left the unreadable file unchanged.
            Assert.Equal("<configuration><userSettings><Color>red</Color>", File.ReadAllText(local));

            FolderSettingsProvider.Folder = TestFolder.Create();
            // A folder in place of the settings file makes the save fail, which is reported as
            // ConfigurationErrorsException.
            Directory.CreateDirectory(Path.Combine(FolderSettingsProvider.Folder, "local", "user.config"));
            var settings = new ViewerSettings();
            settings.Color = "green";
            Assert.Throws<ConfigurationErrorsException>(() => settings.Save());
        }

        [Fact]
        public void EqualLocationsThrow()
        {
            // Naming the roaming folder "local" makes both locations equal, and the provider's
            // constructor rejects that with ArgumentException.
            FolderSettingsProvider.RoamingName = "local";
            Assert.Throws<ArgumentException>(() => new FolderSettingsProvider());
        }
    }
}
