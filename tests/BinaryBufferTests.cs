/*
 * Writes one value of each supported type and each string encoding to a BinaryBufferWriter, then
 * reads them back in the same order with a BinaryBufferReader. The buffer holds no type markers,
 * so each read must match the type of the write at the same place. The second test shows that
 * every string is preceded by an Int32 that counts its bytes rather than its characters.
 */
using System;
using System.Text;
using Microsoft.UltraCam.Core.Managed.BinaryIO;
using Xunit;

namespace ManagedCore.Tests
{
    public class BinaryBufferTests
    {
        [Fact]
        public void EveryTypeRoundTrips()
        {
            // The buffer is taken inside the using block, before the writer is disposed.
            byte[] buffer;
            using (var writer = new BinaryBufferWriter())
            {
                writer.Write(true);
                writer.Write((sbyte)-5);
                writer.Write((byte)200);
                writer.Write(new byte[] { 1, 2 });
                writer.Write(1.25);
                writer.Write(2.5f);
                writer.Write(-100000);
                writer.Write(-10000000000L);
                writer.Write((short)-300);
                writer.Write(4000000000u);
                writer.Write(20000000000UL);
                writer.Write((ushort)60000);
                writer.WriteUTF8("grün");
                writer.WriteUnicode("grün");
                writer.WriteUTF16("blau");
                writer.WriteExtendedASCII("Grüße");
                buffer = writer.GetBuffer();
            }
            using (var reader = new BinaryBufferReader(new BinaryBuffer(buffer)))
            {
                Assert.True(reader.ReadBool());
                Assert.Equal(-5, reader.ReadSByte());
                Assert.Equal(200, reader.ReadByte());
                Assert.Equal(new byte[] { 1, 2 }, reader.ReadBytes(2));
                Assert.Equal(1.25, reader.ReadDouble());
                Assert.Equal(2.5f, reader.ReadFloat());
                Assert.Equal(-100000, reader.ReadInt32());
                Assert.Equal(-10000000000L, reader.ReadInt64());
                Assert.Equal(-300, reader.ReadInt16());
                Assert.Equal(4000000000u, reader.ReadUInt32());
                Assert.Equal(20000000000UL, reader.ReadUInt64());
                Assert.Equal(60000, reader.ReadUInt16());
                Assert.Equal("grün", reader.ReadStringUTF8());
                Assert.Equal("grün", reader.ReadStringUnicode());
                Assert.Equal("blau", reader.ReadStringUTF16());
                Assert.Equal("Grüße", reader.ReadStringExtendedASCII());
                // The position ending at the buffer length shows that the reads consumed exactly
                // what was written, with no bytes left over.
                Assert.Equal(buffer.Length, reader.Position);
            }
        }

        [Fact]
        public void StringsCarryTheirByteCount()
        {
            using (var writer = new BinaryBufferWriter())
            {
                writer.WriteUTF8("ab");
                writer.WriteUnicode("ab");
                // "ab" takes 2 bytes in UTF-8, 4 in UTF-16 and 8 in UTF-32, which the three count
                // prefixes read below must show.
                writer.Write("ab", Encoding.UTF32);
                var reader = new BinaryBufferReader(new BinaryBuffer(writer.GetBuffer()));
                Assert.Equal(2, reader.ReadInt32());
                // The string bytes are skipped so that the next read lands on the next count
                // prefix.
                reader.ReadBytes(2);
                Assert.Equal(4, reader.ReadInt32());
                reader.ReadBytes(4);
                Assert.Equal(8, reader.ReadInt32());
            }
        }
    }
}
