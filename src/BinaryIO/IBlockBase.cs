/*
 * Declares the identifier and size that the block interfaces inherit.
 */
namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
    public interface IBlockBase
    {
        string BlockIdentifier { get; }
        int BlockSize { get; }
    }
}
