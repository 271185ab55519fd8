namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
    /// <summary>
    /// Writes an array block: header, entry count, shared entry size, then the entries.
    /// </summary>
    internal interface IArrayBlockWriter : IBlockWriter, IBlockWriter<IBlockMulti>
    {
    }
}
