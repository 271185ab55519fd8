/*
 * Sets up the Tracer log, writes three blocks with the factory's writer, then reopens the file
 * with the factory's reader and prints the header and each block's content. Writing and reading
 * sit in separate using scopes, so the writer is closed before the reader opens the same path. The
 * reader visits the blocks in another order than they were written, finding each by name with
 * GoToBlock before calling ReadBlock. The Tracer is closed last, after the final log line and
 * after its log path has been read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.UltraCam.Core.Managed;
using Microsoft.UltraCam.Core.Managed.BinaryIO;

namespace Example
{
    /// <summary>
    /// Writes a block file with a single, a list and an array block, reads it back and logs to a
    /// log folder of its own.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            string folder = Path.Combine(Path.GetTempPath(), "block-file-example");
            // The Tracer is set up before any file work so that it is ready for the Info call
            // after reading.
            Tracer.InitTracer(Path.Combine(folder, "log"), "Example.log", Assembly.GetExecutingAssembly(), TraceLevel.Info);
            string filePath = Path.Combine(folder, "example.bin");

            using (IBinaryFileWriter writer = BinaryFileIOFactory.CreateBinaryFileWriter(Definitions.FileSignatureMSP2))
            {
                // The file must be opened before blocks are created; "EXMP", 1 and 7 come back as
                // identifier, generation and data version in the header printed below.
                writer.OpenWrite(filePath, "EXMP", 1, 7);
                IBlockSingleHandle single = writer.CreateBlock("NAME");
                single.SetContent(Encoding.UTF8.GetBytes("block file example"));
                writer.WriteBlock(single.Block);
                IBlockMultiHandle list = writer.CreateBlockList("LIST");
                list.AddEntry(Encoding.UTF8.GetBytes("one"));
                list.AddEntry(Encoding.UTF8.GetBytes("three"));
                writer.WriteBlock(list.Block);
                IBlockMultiHandle array = writer.CreateBlockArray("ARRY");
                // BitConverter.GetBytes on an int always gives 4 bytes, so both entries share the
                // one entry size that an array block needs.
                array.AddEntry(BitConverter.GetBytes(42));
                array.AddEntry(BitConverter.GetBytes(-7));
                writer.WriteBlock(array.Block);
                writer.Close();
            }

            using (IBinaryFileReader reader = BinaryFileIOFactory.CreateBinaryFileReader())
            {
                IFileHeader header = reader.OpenRead(filePath, ReadMode.File);
                Console.WriteLine("Header: {0} {1} generation {2} version {3}, valid: {4}, healthy: {5}",
                    header.FileSignature, header.FileIdentifier, header.FileGeneration, header.DataVersion,
                    BinaryFileIOFactory.IsFileHeaderValid(header, Definitions.FileSignatureMSP2, "EXMP", 1),
                    reader.CheckHealth());

                // ARRY was written last but is read first; GoToBlock also finds blocks that lie
                // behind the current one.
                reader.GoToBlock("ARRY");
                Console.Write("ARRY:");
                foreach (IEntry entry in reader.ReadBlock("ARRY", MultiBlockType.Array).Entries)
                {
                    // Each 4-byte entry is turned back into its int, so this prints " 42 -7".
                    Console.Write(" " + BitConverter.ToInt32(entry.Content, 0));
                }
                reader.GoToBlock("NAME");
                Console.WriteLine();
                Console.WriteLine("NAME: " + Encoding.UTF8.GetString(reader.ReadBlock("NAME").Content));
                reader.GoToBlock("LIST");
                Console.Write("LIST:");
                foreach (IEntry entry in reader.ReadBlock("LIST", MultiBlockType.List).Entries)
                {
                    Console.Write(" " + Encoding.UTF8.GetString(entry.Content));
                }
                Console.WriteLine();
            }

            Tracer.Info("Read back {0}", filePath);
            Console.WriteLine("Log: " + Tracer.LogFilePath);
            Tracer.Close();
        }
    }
}
