/*
 * Extends the base block with a collection of entries and a list-or-array type.
 */
using System;
using System.Collections.Generic;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
    public interface IBlockMulti : IBlockBase
    {
        ICollection<IEntry> Entries { get; }
        MultiBlockType Type { get; }
    }
}
