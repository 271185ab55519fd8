/*
 * A multi-entry block that reports itself as an array, whose entries are written with one shared
 * size.
 */
using System.Collections.Generic;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
	internal class BlockArray : BlockMulti
	{
		#region Construction
        /// <summary>
        /// blockSize is passed through unchanged; callers supply the full content size.
        /// </summary>
        public BlockArray(string blockIdentifier, int blockSize, ICollection<IEntry> entries)
            : base(blockIdentifier, blockSize, entries)
        {
			// Nothing to do.
        }
		#endregion

		public override MultiBlockType Type
		{
			get
			{
				return MultiBlockType.Array;
			}
		}
	}
}
