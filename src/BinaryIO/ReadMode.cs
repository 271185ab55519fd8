/*
 * Chooses file or memory reading and is passed to OpenRead with a path.
 */
using System;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
    public enum ReadMode { File, Memory }
}
