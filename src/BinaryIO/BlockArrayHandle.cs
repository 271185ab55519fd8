using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
	internal class BlockArrayHandle : IBlockMultiHandle
	{
		/// <summary>
		/// The starting block size of 8 covers the count and entry size fields.
		/// </summary>
		public BlockArrayHandle(string identifier)
		{
			m_Block = new BlockArray(identifier,
				(Int32)(sizeof(Int32) + sizeof(Int32)),
				new List<IEntry>());
		}

		public void AddEntry(byte[] data)
		{
			// A mismatch throws before anything is added, so the block stays consistent.
			if (m_Block.Entries.Count > 0 && m_Block.Entries.FirstOrDefault().ContentSize != data.Length)
			{
				// Content size mismatch. This is not strictly necessary. 
				// However it allows a faster reading.
				// Alternative: store the size of each element in an array in a block before
				// See: ArrayBlockWriter.WriteBlock
				throw new ArgumentOutOfRangeException("Content size mismatch");
			}

			var entry = new Entry(data);
			m_Block.Entries.Add(entry);
			m_Block.BlockSize += entry.ContentSize;
		}

		public IBlockMulti Block
		{
			get
			{
				return m_Block;
			}
		}

		private BlockArray m_Block;
	}
}
