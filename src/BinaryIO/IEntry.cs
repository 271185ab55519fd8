/*
 * Describes one entry of a multi block: its bytes and their size.
 */
namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
    public interface IEntry
    {
        int ContentSize { get; }
        byte[] Content { get; }
    }
}
