/*
 * Writes a list block: a header, the entry count, then each entry as an Int32 size followed by its
 * bytes, so entries may differ in size.
 */
using System.IO;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
	internal class ListBlockWriter : BinaryWriter, IListBlockWriter
	{
		#region Construction

		public ListBlockWriter(System.IO.BinaryWriter writer)
			: base(writer)
		{
			// Nothing to do.
		}

		#endregion

		#region IListBlockWriter

		public void WriteBlock(IBlockMulti block)
		{
			WriteBlockHeader(block);
			// This count is not part of any entry; BlockListHandle's initial size of 4 covers it.
			Writer.Write(block.Entries.Count);
			// Write entries
			WriteBlockContent(block.Entries, true);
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
