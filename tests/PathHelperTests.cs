/*
 * Checks PathHelper's host address, file-name cleanup and write-access helpers, and the
 * FilePathRegularExpressions patterns that tell file, relative, absolute and UNC paths apart. Each
 * case ties one input to its exact output or match result.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.UltraCam.Core.Managed;
using Xunit;

namespace ManagedCore.Tests
{
    public class PathHelperTests
    {
        [Fact]
        public void CreatesHostAddresses()
        {
            // A trailing backslash is dropped and a bare name gains the leading double backslash,
            // so both give \\server; null gives an empty string.
            Assert.Equal(@"\\server", PathHelper.CreateHostAdress(@"\\server\"));
            Assert.Equal(@"\\server", PathHelper.CreateHostAdress("server"));
            Assert.Equal("", PathHelper.CreateHostAdress(null));
        }

        [Fact]
        public void FileNameFriendlyNameReplacesOrRemoves()
        {
            // Without removal, both the slash and the NUL character are replaced by the default
            // '-'.
            Assert.Equal("a-b-c", PathHelper.GetFileNameFriendlyName("a/b\0c", false));
            Assert.Equal("a_b", PathHelper.GetFileNameFriendlyName("a/b", false, '_'));
            // With removal, the slashes vanish rather than being replaced, so "a//b/c" becomes
            // "abc".
            Assert.Equal("abc", PathHelper.GetFileNameFriendlyName("a//b/c", true));
            // A replacement character that is itself not allowed in file names throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => PathHelper.GetFileNameFriendlyName("a", false, '/'));
        }

        [Fact]
        public void CheckWriteAccessNeedsAWritableFolder()
        {
            string folder = TestFolder.Create();
            // A successful check leaves no file behind in the folder.
            PathHelper.CheckWriteAccess(folder);
            Assert.Empty(Directory.GetFiles(folder));
            // A missing folder throws an IOException subtype rather than being created.
            Assert.ThrowsAny<IOException>(() => PathHelper.CheckWriteAccess(Path.Combine(folder, "missing")));
        }

        /// <summary>
        /// C:\data\image.tif matches both the file and absolute patterns, while C:\data is absolute
        /// but not a file path, data\sub is only relative, the share path is only UNC, and the '|'
        /// makes the last path match none.
        /// </summary>
        [Theory]
        [InlineData(@"C:\data\image.tif", true, false, true, false)]
        [InlineData(@"data\sub", false, true, false, false)]
        [InlineData(@"C:\data", false, false, true, false)]
        [InlineData(@"\\server\share\data", false, false, false, true)]
        [InlineData(@"C:\da|ta", false, false, false, false)]
        public void RegularExpressionsTellPathsApart(string path, bool file, bool relative, bool absolute, bool unc)
        {
            Assert.Equal(file, Regex.IsMatch(path, FilePathRegularExpressions.RegExFilePath));
            Assert.Equal(relative, Regex.IsMatch(path, FilePathRegularExpressions.RegExRelPath));
            Assert.Equal(absolute, Regex.IsMatch(path, FilePathRegularExpressions.RegExAbsPath));
            Assert.Equal(unc, Regex.IsMatch(path, FilePathRegularExpressions.RegExUncPath));
        }
    }
}
