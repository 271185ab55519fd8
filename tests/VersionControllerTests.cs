/*
 * These tests compare component versions by a criterion, check a loaded component list against a
 * reference list, and read the versions of managed assemblies in a folder, skipping files that are
 * not assemblies.
 */
using System.IO;
using System.Linq;
using Microsoft.UltraCam.Core.Managed;
using Xunit;

namespace ManagedCore.Tests
{
    public class VersionControllerTests
    {
        [Theory]
        [InlineData(VersionController.CompareCriteria.Equal, false, true)]
        [InlineData(VersionController.CompareCriteria.Newer, false, false)]
        [InlineData(VersionController.CompareCriteria.NewerOrEqual, false, true)]
        [InlineData(VersionController.CompareCriteria.Older, true, false)]
        [InlineData(VersionController.CompareCriteria.OlderOrEqual, true, true)]
        public void ComparesByCriterion(VersionController.CompareCriteria criteria, bool olderPasses, bool equalPasses)
        {
            var reference = new ComponentVersion("a.dll", "1.3.0.0");
            // The candidate is the first argument and the reference is the second.
            Assert.Equal(olderPasses, VersionController.CheckCompatibility(new ComponentVersion("a.dll", "1.2.9.0"), reference, criteria));
            Assert.Equal(equalPasses, VersionController.CheckCompatibility(new ComponentVersion("a.dll", "1.3.0.0"), reference, criteria));
        }

        [Fact]
        public void ReferenceListMarksMissingComponents()
        {
            var controller = new VersionController();
            controller.LoadComponentsFromList(new[] { new ComponentVersion("a.dll", "2.0.0.0"), new ComponentVersion("b.dll", "1.0.0.0") });
            controller.ReferenceComponents = new[] { new ComponentVersion("a.dll", "1.5.0.0"), new ComponentVersion("c.dll", "1.0.0.0") };
            // The check fails because c.dll is in the reference list but was not loaded.
            Assert.False(controller.CheckCompatibility());
            ComponentVersion[] versions = controller.Versions;
            Assert.Equal(new[] { "a.dll", "c.dll" }, versions.Select(v => v.Name));
            Assert.True(versions[0].IsCompatible);
            Assert.Equal("0.0.0.0", versions[1].Version);
            Assert.False(versions[1].IsCompatible);

            // The flags follow the criterion that is set.
            controller.VersionCompareCriteria = VersionController.CompareCriteria.Equal;
            Assert.False(controller.Versions[0].IsCompatible);
        }

        [Fact]
        public void LoadsTheManagedAssembliesOfAFolder()
        {
            string folder = TestFolder.Create();
            File.Copy(typeof(VersionController).Assembly.Location, Path.Combine(folder, "ManagedCore.dll"));
            // This file has a .dll name but is not an assembly; it is skipped, so Single finds
            // only the copied assembly.
            File.WriteAllText(Path.Combine(folder, "native.dll"), "not an assembly");
            var controller = new VersionController();
            controller.LoadCurrentComponents(folder);
            ComponentVersion component = controller.Versions.Single();
            Assert.Equal("ManagedCore.dll", component.Name);
            Assert.Equal(typeof(VersionController).Assembly.GetName().Version.ToString(), component.Version);
            Assert.Equal(component.Version, VersionController.GetAssemblyVersion("ManagedCore.dll", folder).Version);
            // Looking up a file that is not in the folder gives null.
            Assert.Null(VersionController.GetAssemblyVersion("missing.dll", folder));
        }
    }
}
