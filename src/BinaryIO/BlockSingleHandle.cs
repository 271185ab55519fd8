/*
 * Builds a single block whose content starts as null, so its size is 0 until SetContent.
 */
namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
	internal class BlockSingleHandle : IBlockSingleHandle
	{
		public BlockSingleHandle(string identifier)
		{
			m_Block = new BlockSingle(identifier, null);
		}

		public void SetContent(byte[] content)
		{
			m_Block.Content = content;
		}

		public IBlockSingle Block
		{
			get
			{
				return m_Block;
			}
		}

		private BlockSingle m_Block;
	}
}
