/*
 * Describes one processor by its name and maximum clock speed.
 */
namespace Microsoft.UltraCam.Core.Managed.SystemInformation
{
    public interface IInfoProcessor
    {
        string Name { get; }

        uint MaxClockSpeed { get; }
    }
}
