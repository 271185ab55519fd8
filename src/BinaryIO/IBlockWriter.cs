/*
 * Declares block writers in an untyped form taking object and a generic typed form.
 */
namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
    public interface IBlockWriter
    {
        void WriteBlock(object block);
    }

    public interface IBlockWriter<TBlockType>
    {
        void WriteBlock(TBlockType block);
    }
}
