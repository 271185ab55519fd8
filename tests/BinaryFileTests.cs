/*
 * WriteSample builds one reference file, identifier TEST, generation 2, data version 5, holding a
 * single, a list and an array block, either on disk or in a MemoryStream. The tests read it back
 * from both sources, damage its bytes to check health and size checks, validate hand-made headers
 * and check argument errors and GoToBlock's behaviour. Open wraps raw bytes in a reader, so tests
 * can change the bytes before reading.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.UltraCam.Core.Managed.BinaryIO;
using Xunit;

namespace ManagedCore.Tests
{
    public class BinaryFileTests
    {
        /// <summary>
        /// With no path the sample is written to memory; either way its bytes are returned so that
        /// callers can cut or alter them.
        /// </summary>
        private static byte[] WriteSample(string filePath = null)
        {
            using (var writer = BinaryFileIOFactory.CreateBinaryFileWriter(Definitions.FileSignatureMSP2))
            {
                MemoryStream stream = null;
                if (filePath == null)
                {
                    writer.OpenWrite(out stream, "TEST", 2, 5);
                }
                else
                {
                    writer.OpenWrite(filePath, "TEST", 2, 5);
                }
                var single = writer.CreateBlock("SNGL");
                single.SetContent(new byte[] { 1, 2, 3 });
                writer.WriteBlock(single.Block);
                var list = writer.CreateBlockList("LIST");
                list.AddEntry(new byte[] { 4 });
                list.AddEntry(new byte[] { 5, 6, 7 });
                writer.WriteBlock(list.Block);
                var array = writer.CreateBlockArray("ARRY");
                array.AddEntry(new byte[] { 8, 9 });
                array.AddEntry(new byte[] { 10, 11 });
                writer.WriteBlock(array.Block);
                writer.Close();
                // The bytes are taken after Close, so every block is already in the stream or
                // file.
                return filePath == null ? stream.ToArray() : File.ReadAllBytes(filePath);
            }
        }

        /// <summary>
        /// The reader is handed back open; the caller disposes it.
        /// </summary>
        private static IBinaryFileReader Open(byte[] content)
        {
            var reader = BinaryFileIOFactory.CreateBinaryFileReader();
            reader.OpenRead(new MemoryStream(content));
            return reader;
        }

        private static void AssertSampleBlocks(IBinaryFileReader reader)
        {
            // Blocks are found in any order, also behind the current one.
            Assert.True(reader.GoToBlock("ARRY"));
            var array = reader.ReadBlock("ARRY", MultiBlockType.Array);
            // Assert.Equal compares the two sequences entry by entry, each entry's bytes element
            // by element.
            Assert.Equal(new[] { new byte[] { 8, 9 }, new byte[] { 10, 11 } }, array.Entries.Select(e => e.Content));
            Assert.True(reader.GoToBlock("SNGL"));
            Assert.Equal(new byte[] { 1, 2, 3 }, reader.ReadBlock("SNGL").Content);
            Assert.True(reader.GoToBlock("LIST"));
            var list = reader.ReadBlock("LIST", MultiBlockType.List);
            Assert.Equal(new[] { new byte[] { 4 }, new byte[] { 5, 6, 7 } }, list.Entries.Select(e => e.Content));
        }

        [Fact]
        public void BlocksReadBackFromFileAndMemoryStream()
        {
            string filePath = Path.Combine(TestFolder.Create(), "sample.bin");
            WriteSample(filePath);
            using (var reader = BinaryFileIOFactory.CreateBinaryFileReader())
            {
                var header = reader.OpenRead(filePath, ReadMode.File);
                Assert.Equal("MSP2", header.FileSignature);
                Assert.Equal(5, header.DataVersion);
                // Validated with the same signature, identifier and generation the sample was
                // written with.
                Assert.True(BinaryFileIOFactory.IsFileHeaderValid(header, "MSP2", "TEST", 2));
                Assert.True(reader.CheckHealth());
                AssertSampleBlocks(reader);
            }
            using (var reader = Open(WriteSample()))
            {
                Assert.True(reader.CheckHealth());
                AssertSampleBlocks(reader);
            }
        }

        [Fact]
        public void FileCutShortIsNotHealthy()
        {
            byte[] content = WriteSample();
            // Six bytes are cut off the end so that the last block ends short; CheckHealth reports
            // false rather than throwing.
            using (var reader = Open(content.Take(content.Length - 6).ToArray()))
            {
                Assert.False(reader.CheckHealth());
            }
        }

        /// <summary>
        /// Only the fields passed to IsFileHeaderValid are set in the tests; DataSize and
        /// DataVersion stay 0.
        /// </summary>
        private class Header : IFileHeader
        {
            public string FileSignature { get; set; }
            public long DataSize { get; set; }
            public string FileIdentifier { get; set; }
            public int FileGeneration { get; set; }
            public int DataVersion { get; set; }
        }

        [Theory]
        [InlineData("MSP1", "TEST", 1)]
        [InlineData("MSP2", "TSET", 1)]
        [InlineData("MSP2", "TEST", 0)]
        [InlineData("MSP2", "TEST", 4)]
        public void HeaderWithWrongFieldIsInvalid(string signature, string identifier, int generation)
        {
            // Each row breaks one field against MSP2, TEST and generation 3: another signature,
            // the identifier's letters swapped, generation 0 and generation 4.
            var header = new Header { FileSignature = signature, FileIdentifier = identifier, FileGeneration = generation };
            Assert.False(BinaryFileIOFactory.IsFileHeaderValid(header, "MSP2", "TEST", 3));
        }

        [Fact]
        public void WrongIdentifierLengthAndArrayEntrySizeThrow()
        {
            using (var writer = BinaryFileIOFactory.CreateBinaryFileWriter(Definitions.FileSignatureMSP2))
            {
                // Block identifiers must have exactly four characters, so three and five both
                // throw.
                Assert.Throws<ArgumentException>(() => writer.CreateBlock("ABC"));
                Assert.Throws<ArgumentException>(() => writer.CreateBlockList("ABCDE"));
                var array = writer.CreateBlockArray("ARRY");
                array.AddEntry(new byte[2]);
                // The first entry fixes the array's entry size at 2 bytes, so a 3-byte entry is
                // refused.
                Assert.Throws<ArgumentOutOfRangeException>(() => array.AddEntry(new byte[3]));
            }
        }

        [Fact]
        public void BlockSizePastTheDataThrows()
        {
            byte[] content = WriteSample();
            // The size field of the first block follows its 4-byte identifier at offset 24.
            BitConverter.GetBytes(1000).CopyTo(content, 28);
            using (var reader = Open(content))
            {
                // No GoToBlock call comes first; SNGL is the first block written.
                Assert.Throws<InvalidOperationException>(() => reader.ReadBlock("SNGL"));
            }
        }

        [Fact]
        public void MissingOrCurrentBlockKeepsTheCurrentBlock()
        {
            using (var reader = Open(WriteSample()))
            {
                Assert.True(reader.GoToBlock("LIST"));
                // A name that is not found returns false, and the read that follows still gets
                // LIST's two entries, so the current block did not move.
                Assert.False(reader.GoToBlock("NONE"));
                Assert.Equal(2, reader.ReadBlock("LIST", MultiBlockType.List).Entries.Count);
                // Going to the block that is already current succeeds, and it can be read a second
                // time.
                Assert.True(reader.GoToBlock("LIST"));
                Assert.Equal(2, reader.ReadBlock("LIST", MultiBlockType.List).Entries.Count);
            }
        }
    }
}
