/*
 * Lists size units from Byte through PB, numbered zero to five in ascending order.
 */
using System;

namespace Microsoft.UltraCam.Core.Managed.Units
{
    public enum UnitBinary
    {
        Byte = 0,
        KB = 1,
        MB = 2,
        GB = 3,
        TB = 4,
        PB = 5
    }
}
