/*
 * Fills a single block by setting its byte content and exposes the result.
 */
namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
    public interface IBlockSingleHandle
    {
        void SetContent(byte[] contents);
        IBlockSingle Block { get; }
    }
}
