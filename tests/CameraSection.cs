/*
 * A configuration section with a Name and a Width and their defaults, whose check accepts only a
 * positive Width.
 */
using Microsoft.UltraCam.Core.Managed;

namespace ManagedCore.Tests
{
    /// <summary>
    /// A caller's configuration section.
    /// </summary>
    public class CameraSection : ConfigFileManager
    {
        public string Name { get; set; } = "default";
        public int Width { get; set; } = 640;

        public override bool VerifyConfigFileData()
        {
            return Width > 0;
        }
    }
}
