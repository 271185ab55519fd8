/*
 * Holds the identifier, size and entries of a multi-entry block; subclasses only decide whether it
 * is an array or a list.
 */
using System.Collections.Generic;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
	internal abstract class BlockMulti : IBlockMulti
	{
        public abstract MultiBlockType Type { get; }

		public BlockMulti(string blockIdentifier, int blockSize, ICollection<IEntry> entries)
        {
            BlockIdentifier = blockIdentifier;
            BlockSize = blockSize;
			Entries = entries;
        }

		public ICollection<IEntry> Entries { get; private set; }
		public string BlockIdentifier { get; set; }
		/// <summary>
		/// Settable so the handles can grow the size as entries are added.
		/// </summary>
		public int BlockSize { get; set ; }
	}
}
