namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
    /// <summary>
    /// A block holding one entry: its content is the whole block payload.
    /// </summary>
    public interface IBlockSingle : IBlockBase, IEntry
    {
    }
}
