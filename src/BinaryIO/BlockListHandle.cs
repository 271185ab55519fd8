/*
 * Builds a list block entry by entry, keeping BlockSize equal to the bytes the list writer will
 * emit.
 */
using System.Collections.Generic;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
	internal class BlockListHandle : IBlockMultiHandle
	{
		public BlockListHandle(string identifier)
		{
			// The starting size of 4 covers the Int32 entry count.
			m_Block = new BlockList(identifier, sizeof(int), new List<IEntry>());
		}

		public void AddEntry(byte[] data)
		{
			var entry = new Entry(data);
			// Each entry adds its 4-byte size prefix plus its content; entries of 3 and 5 bytes
			// give 4 + 7 + 9 = 20.
			m_Block.BlockSize += (entry.ContentSize + sizeof(int));

			m_Block.Entries.Add(entry);
		}

		public IBlockMulti Block
		{
			get
			{
				return m_Block;
			}
		}

		private BlockList m_Block;
	}
}
