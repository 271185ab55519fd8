/*
 * A multi-entry block that reports itself as a list, whose entries each carry their own size.
 */
using System.Collections.Generic;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
	internal class BlockList : BlockMulti
	{
		public BlockList(string blockIdentifier, int blockSize, ICollection<IEntry> entries)
            : base(blockIdentifier, blockSize, entries)
        {
			// Nothing to do.
        }

		public override MultiBlockType Type
		{
			get
			{
				return MultiBlockType.List;
			}
		}
	}
}
