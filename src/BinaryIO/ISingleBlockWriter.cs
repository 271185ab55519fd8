namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
    /// <summary>
    /// Writes a single block: header, then the raw content.
    /// </summary>
    internal interface ISingleBlockWriter : IBlockWriter, IBlockWriter<IBlockSingle>
    {
    }
}
