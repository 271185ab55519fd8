/*
 * Checks three helpers. Disposable runs its CleanUp hook once, however often Dispose is called.
 * ValuePair survives a round trip through the data-contract XML helpers. AssemblyInfoReader
 * returns the attribute values declared for this test assembly.
 */
using System.Reflection;
using System.Xml;
using Microsoft.UltraCam.Core.Managed;
using Xunit;

namespace ManagedCore.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// Counts CleanUp calls so the test can see whether a second Dispose reaches the hook.
        /// </summary>
        private class Resource : Disposable
        {
            public int CleanUps;

            protected override void CleanUp()
            {
                CleanUps++;
            }
        }

        [Fact]
        public void DisposableCleansUpOnce()
        {
            var resource = new Resource();
            resource.Dispose();
            // The second Dispose must not call CleanUp again, so CleanUps stays at 1.
            resource.Dispose();
            Assert.Equal(1, resource.CleanUps);
            Assert.True(resource.Disposed);
        }

        [Fact]
        public void ValuePairKeepsBothValuesAsDataContract()
        {
            var pair = new ValuePair<string, int>("width", 640);
            XmlNode node = XmlFileIOControllerHelpers.DataContractToXmlNode(pair);
            // XmlNodeToDataContract needs the target type, taken here from the original pair, and
            // returns object, hence the cast.
            var copy = (ValuePair<string, int>)XmlFileIOControllerHelpers.XmlNodeToDataContract(node, pair.GetType());
            Assert.Equal("width", copy.Item1);
            Assert.Equal(640, copy.Item2);
        }

        [Fact]
        public void ReadsAssemblyAttributes()
        {
            Assembly assembly = typeof(HelperTests).Assembly;
            Assert.Equal("ManagedCore.Tests", AssemblyInfoReader.GetAssemblyTitle(assembly));
            Assert.Equal("ManagedCore.Tests", AssemblyInfoReader.GetAssemblyProduct(assembly));
            Assert.Equal("Test Company", AssemblyInfoReader.GetAssemblyCompany(assembly));
            Assert.Equal("Copyright Tests", AssemblyInfoReader.GetAssemblyCopyright(assembly));
            Assert.Equal("1.2.3.4", AssemblyInfoReader.GetAssemblyFileVersion(assembly));
            Assert.Equal("1.2.0.0", AssemblyInfoReader.GetAssemblyVersion(assembly));
        }
    }
}
