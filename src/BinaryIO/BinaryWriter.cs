/*
 * Base for the block writers: it holds the shared System.IO.BinaryWriter and writes the common
 * pieces. A block header is the ASCII bytes of the identifier followed by the Int32 BlockSize.
 * Entry content can be prefixed by its Int32 size, and null or empty content adds nothing beyond
 * that prefix.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
	internal abstract class BinaryWriter
	{
		#region Properties

		protected System.IO.BinaryWriter Writer { get; private set; }
		#endregion
		#region Construction

		protected BinaryWriter(System.IO.BinaryWriter writer)
		{
			Writer = writer;
		}
		#endregion

		#region WriteHelper

		protected void WriteBlockHeader(IBlockBase block)
		{
			Writer.Write(Encoding.ASCII.GetBytes(block.BlockIdentifier));
			// BlockSize comes from the block object, so it must already match the bytes written
			// after it.
			Writer.Write(block.BlockSize);
		}

		protected void WriteBlockContent(IEntry data, bool writeEntryContentSize)
		{
			// Write entry size (only in multiblocks)
			if (writeEntryContentSize)
			{
				Writer.Write(data.ContentSize);
			}
			// Write entry ddata
			if (data.Content != null && data.Content.Length != 0)
			{
				Writer.Write(data.Content);
			}
		}

		protected void WriteBlockContent(IEnumerable<IEntry> data, bool writeEntryContentSize)
		{
			foreach (var entry in data)
			{
				WriteBlockContent(entry, writeEntryContentSize);
			}
		}
		#endregion
	}
}
