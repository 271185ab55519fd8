using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.UltraCam.Core.Managed.BinaryIO;
using Xunit;

namespace ManagedCore.Tests
{
    public class BinaryFileTests
    {
        [Fact]
        public void WritesAndReadsBlocks()
        {
            using (var writer = BinaryFileIOFactory.CreateBinaryFileWriter("MSP2"))
            {
                MemoryStream stream;
                writer.OpenWrite(out stream, "TEST", 1, 2);
                var single = writer.CreateBlock("SNGL");
                single.SetContent(new byte[] { 1, 2, 3 });
                writer.WriteBlock(single.Block);
                writer.Close();
                using (var reader = BinaryFileIOFactory.CreateBinaryFileReader())
                {
                    var header = reader.OpenRead(new MemoryStream(stream.ToArray()));
                    Assert.True(BinaryFileIOFactory.IsFileHeaderValid(header, "MSP2", "TEST", 1));
                    Assert.True(reader.CheckHealth());
                    Assert.True(reader.GoToBlock("SNGL"));
                    Assert.Equal(new byte[] { 1, 2, 3 }, reader.ReadBlock("SNGL").Content);
                }
            }
        }
    }
}
