/*
 * Converts raw entries or whole multi-entry blocks into typed objects, given the version of the
 * stored entries.
 */
using System;
using System.Collections.Generic;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
    public interface IBinaryContentIO<DataType>
    {
        bool Decode(out DataType resultingObject, IEntry entryToDecode, Int32 entryVersion);
        bool Decode(out IEnumerable<DataType> resultingObjects, IBlockMulti multiBlockToDecode, Int32 entryVersion);
    }
}
