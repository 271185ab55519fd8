/*
 * Writes an array block: a header, the entry count, one shared entry size, then each entry's raw
 * bytes with no per-entry size prefix, relying on all entries having the size of the first.
 */
using System.IO;
using System.Linq;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
	internal class ArrayBlockWriter : BinaryWriter, IArrayBlockWriter
	{
		#region Construction

		public ArrayBlockWriter(System.IO.BinaryWriter writer)
			: base(writer)
		{
			// Nothing to do.
		}

		#endregion

		#region IArrayBlockWriter

		public void WriteBlock(IBlockMulti block)
		{
			WriteBlockHeader(block);
			Writer.Write(block.Entries.Count);	// Write number of entries.
			// An empty block stores a size of 0. For three 16-byte entries this writes count 3,
			// size 16, then 48 bytes.
			Writer.Write(block.Entries.Count > 0 ? block.Entries.FirstOrDefault().ContentSize : 0); // Write size of entries.
			if (block.Entries.Count > 0)
			{
				// Write entries
				WriteBlockContent(block.Entries, false);
			}
		}

		#endregion

		#region IBlockWriter

		public void WriteBlock(object block)
		{
			WriteBlock(block as IBlockMulti);
		}
		#endregion
	}
}
