/*
 * Declares a disposable reader that opens a block-based binary file from a path or a stream and
 * returns its header. It can then check health, go to a block, or read single or multi blocks by
 * identifier.
 */
using System;
using System.IO;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
    public interface IBinaryFileReader : IDisposable
    {
        IFileHeader FileHeader { get; }
        ReadMode ReadMode { get; }
        IFileHeader OpenRead(string filePath, ReadMode readMode);
        IFileHeader OpenRead(Stream stream);
        bool CheckHealth();
        bool GoToBlock(string blockIdentifier);
        IBlockSingle ReadBlock(string blockIdentifier);
        IBlockMulti ReadBlock(string blockIdentifier, MultiBlockType blockType);
    }
}
