/*
 * Describes a video card by manufacturer, model and memory in megabytes.
 */
namespace Microsoft.UltraCam.Core.Managed.SystemInformation
{
    public interface IVideoInformation
    {
        string VideoManufacturer { get; }

        uint VideoMemoryInMB { get; }

        string VideoModel { get; }
    }
}
