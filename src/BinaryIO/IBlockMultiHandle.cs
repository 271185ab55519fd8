/*
 * Builds a multi block by appending byte-array entries and exposes the result.
 */
namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
    public interface IBlockMultiHandle
    {
        void AddEntry(byte[] data);
        IBlockMulti Block { get; }
    }
}
