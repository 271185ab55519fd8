/*
 * A single-content block whose size is always the current content length.
 */
namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
	internal class BlockSingle : Entry, IBlockSingle
	{
		public BlockSingle(string blockIdentifier, byte[] blockContent)
			: base(blockContent)
		{
			BlockIdentifier = blockIdentifier;
		}

		public string BlockIdentifier { get; set; }
		public int BlockSize
		{
			get
			{
				return ContentSize;
			}
		}
	}
}
