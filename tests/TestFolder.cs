using System;
using System.IO;

namespace ManagedCore.Tests
{
    /// <summary>
    /// A new temporary folder for the files of one test.
    /// </summary>
    internal static class TestFolder
    {
        public static string Create()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ManagedCoreTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
