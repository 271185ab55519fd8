/*
 * These tests write a text file with a header, a parameters section and a data section, then read
 * the parameters section back, parse it into a dictionary and pull out the file-version entry. The
 * failing cases expect false, not a parsed result, for a file without a parameters section, a
 * missing file, a parameter line without a separator, and a version that is non-numeric or absent.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.UltraCam.Core.Managed;
using Xunit;

namespace ManagedCore.Tests
{
    public class TextFileHelperTests
    {
        [Fact]
        public void ParametersSectionRoundTrips()
        {
            var parameters = new Dictionary<string, object> { { "WIDTH", 640 } };
            // The version entry is added after WIDTH, and the expected section text below keeps
            // that order: WIDTH first, then FILE_VERSION.
            TextFileHelper.AddFileVersionParameter(3, ref parameters);
            string path = Path.Combine(TestFolder.Create(), "data.txt");
            using (StreamWriter writer = TextFileHelper.CreateStreamWriter(path))
            {
                writer.Write(TextFileHelper.CreateHeader("Measurements", typeof(TextFileHelperTests).Assembly, "P-1"));
                writer.WriteLine(TextFileHelper.SECTION_PARAMETERS);
                // The comment line and the blank line sit between the section marker and the
                // parameters, but the expected section holds only the two parameter lines, so the
                // reader skips both.
                writer.WriteLine("# a comment");
                writer.WriteLine();
                writer.Write(TextFileHelper.ParametersToString(parameters));
                writer.WriteLine(TextFileHelper.SECTION_DATA);
                writer.WriteLine("1;2");
            }
            // The header's first line is '#' followed by the title, and its second line is '#'
            // followed by the last argument given to CreateHeader.
            Assert.StartsWith("#Measurements", File.ReadAllLines(path)[0]);
            Assert.Equal("#P-1", File.ReadAllLines(path)[1]);

            string section;
            Assert.True(TextFileHelper.ReadParametersSection(path, out section));
            // Turning CRLF into LF lets the comparison hold whatever line ending the writer used.
            Assert.Equal("WIDTH;640\nFILE_VERSION;3\n", section.Replace("\r\n", "\n"));
            Dictionary<string, object> read;
            Assert.True(TextFileHelper.TryParseParameters(section, out read));
            int fileVersion;
            Assert.True(TextFileHelper.TryGetFileVersionParameter(read, out fileVersion));
            Assert.Equal(3, fileVersion);
        }

        [Fact]
        public void MissingSectionOrFileIsFalse()
        {
            string path = Path.Combine(TestFolder.Create(), "data.txt");
            // The file has only a data section, so there is no parameters section to find.
            File.WriteAllText(path, "[DATA]\n1;2\n");
            string section;
            Assert.False(TextFileHelper.ReadParametersSection(path, out section));
            Assert.False(TextFileHelper.ReadParametersSection(path + ".missing", out section));
        }

        [Fact]
        public void MalformedParametersAreFalse()
        {
            Dictionary<string, object> parameters;
            // The second line has no ';', so the whole parse fails even though the first line is
            // valid.
            Assert.False(TextFileHelper.TryParseParameters("WIDTH;640\nHEIGHT\n", out parameters));
            int fileVersion;
            Assert.False(TextFileHelper.TryGetFileVersionParameter(new Dictionary<string, object> { { "FILE_VERSION", "three" } }, out fileVersion));
            Assert.False(TextFileHelper.TryGetFileVersionParameter(new Dictionary<string, object>(), out fileVersion));
        }
    }
}
