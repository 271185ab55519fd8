namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
    /// <summary>
    /// Writes a list block: header, entry count, then each entry with its own size.
    /// </summary>
    internal interface IListBlockWriter : IBlockWriter, IBlockWriter<IBlockMulti>
    {
    }
}
