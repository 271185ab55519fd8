/*
 * Tells list blocks from array blocks, matching CreateBlockList and CreateBlockArray on the
 * writer.
 */
using System;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
    public enum MultiBlockType
    {
        List = 0,
        Array = 1
    }
}
