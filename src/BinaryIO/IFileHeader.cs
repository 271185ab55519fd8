/*
 * Exposes the header fields that OpenRead returns: signature, data size, identifier, generation
 * and data version.
 */
namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
    public interface IFileHeader
    {
        string FileSignature { get; }
        long DataSize { get; }
        string FileIdentifier { get; }
        int FileGeneration { get; }
        int DataVersion { get; }
    }
}
