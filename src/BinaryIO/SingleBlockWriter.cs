/*
 * Writes a single block as its header followed directly by the content bytes, with no count or
 * size prefix.
 */
using System.IO;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
	internal class SingleBlockWriter : BinaryWriter, ISingleBlockWriter
	{
		#region Construction

		public SingleBlockWriter(System.IO.BinaryWriter writer)
			: base(writer)
		{
			// Nothing to do.
		}

		#endregion

		#region ISingleBlockWriter

		public void WriteBlock(IBlockSingle block)
		{
			WriteBlockHeader(block);
			// No size prefix is written, since the header's BlockSize already equals the content
			// length.
			WriteBlockContent(block, false);
		}

		#endregion

		#region IBlockWriter

		public void WriteBlock(object block)
		{
			WriteBlock(block as IBlockSingle);
		}
		#endregion
	}
}
