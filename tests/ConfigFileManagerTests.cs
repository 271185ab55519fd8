/*
 * Exercises ConfigFileManager through CameraSection: creating a file of a given version, writing
 * defaults into it, saving and reloading values, refusing a file whose version is too old and
 * picking up an edit made on disk. InitConfigSection takes the lowest accepted version as its
 * second argument; its first argument is true only in the test that expects edits on disk to reach
 * the section.
 */
using System.IO;
using System.Threading;
using Microsoft.UltraCam.Core.Managed;
using Xunit;

namespace ManagedCore.Tests
{
    public class ConfigFileManagerTests
    {
        private static CameraSection Section(string path, int fileVersion = 3)
        {
            var section = new CameraSection();
            section.SetConfigFileName(path);
            // The document is created only when no file exists, so the second call in the first
            // test reopens the saved file instead of overwriting it.
            if (!File.Exists(path))
            {
                Assert.True(section.CreateConfigFileDocument(fileVersion, "tests"));
            }
            return section;
        }

        [Fact]
        public void NewSectionWritesDefaultsAndSavedSectionReadsBack()
        {
            string path = Path.Combine(TestFolder.Create(), "app.config");
            using (var section = Section(path))
            {
                Assert.True(section.InitConfigSection(false, 2));
                // Init writes the section's defaults into the new file.
                Assert.Contains("<Width>640</Width>", File.ReadAllText(path));
                section.Name = "saved";
                section.Width = 800;
                section.SaveConfiguration();
            }
            using (var section = Section(path))
            {
                // Reading the saved file back gives the values set before SaveConfiguration, not
                // the defaults.
                Assert.True(section.InitConfigSection(false, 2));
                Assert.Equal("saved", section.Name);
                Assert.Equal(800, section.Width);
            }
        }

        [Fact]
        public void FileOlderThanSupportedThrows()
        {
            string path = Path.Combine(TestFolder.Create(), "old.config");
            using (var section = Section(path, 1))
            {
                // A file of version 1 is below the lowest accepted version 2, so init throws.
                Assert.Throws<ConfigFileMngrException>(() => section.InitConfigSection(false, 2));
            }
        }

        [Fact]
        public void EditOnDiskReachesSection()
        {
            // The default file name lies in the current folder.
            string current = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(TestFolder.Create());
            try
            {
                using (var section = new CameraSection())
                {
                    Assert.True(section.CreateConfigFileDocument(3, "tests"));
                    Assert.True(section.InitConfigSection(true, 2));
                    Thread.Sleep(500);
                    string valid = File.ReadAllText("UMSystem.config");
                    File.WriteAllText("UMSystem.config", valid.Replace("<Width>640</Width>", "<Width>1024</Width>"));
                    // Polls at most 100 times, 100 ms apart, so about 10 seconds in all, and stops
                    // as soon as the edit shows.
                    for (int i = 0; i < 100 && section.Width != 1024; i++)
                    {
                        Thread.Sleep(100);
                    }
                    Assert.Equal(1024, section.Width);
                }
            }
            finally
            {
                // The current folder is shared by the whole process, so it is restored even when
                // an assertion fails.
                Directory.SetCurrentDirectory(current);
            }
        }
    }
}
