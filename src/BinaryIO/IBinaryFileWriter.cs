/*
 * Declares a disposable writer that opens a file or a new memory stream, stamped with an
 * identifier, generation and data version. It then writes single or multi blocks until Close.
 */
using System;
using System.IO;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
    public interface IBinaryFileWriter : IDisposable
    {
        bool OpenWrite(string filePath, string fileIdentifier, int fileGeneration, int dataVersion);
        bool OpenWrite(out MemoryStream memoryStream, string fileIdentifier, int fileGeneration, int dataVersion);
        void WriteBlock(IBlockSingle block);
        void WriteBlock(IBlockMulti block);
        void Close();
        /// <summary>
        /// Each returned handle exposes a Block of the type that WriteBlock accepts.
        /// </summary>
        IBlockSingleHandle CreateBlock(string blockIdentifier);
        IBlockMultiHandle CreateBlockArray(string blockIdentifier);
        IBlockMultiHandle CreateBlockList(string blockIdentifier);
    }
}
