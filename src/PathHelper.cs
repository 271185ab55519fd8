using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.UltraCam.Core.Managed
{
    /// <summary>
    /// Provides functions to work with paths
    /// </summary>
    public class PathHelper
    {
        /// <summary>
        /// Creates a host adress
        /// </summary>
        /// <param name="hostName">Hostname</param>
        /// <returns>A host adress for an given hostname
        /// e.g. "\\hostname".
        /// </returns>
        public static string CreateHostAdress(string hostName)
        {
            if (String.IsNullOrEmpty(hostName))
            {
                return string.Empty;
            }
            // Backslashes are trimmed from both ends, so `\\srv\` and `srv` both give `\\srv`.
            return @"\\" + hostName.Trim('\\');
        }

        /// <summary>
        /// Returns true if the path is a file
        /// </summary>
        /// <param name="filePath">Path to the file</param>
        /// <returns>True if file, false if no file</returns>
        private static bool IsFile(string filePath)
        {
            Regex reg = new Regex(FilePathRegularExpressions.RegExFilePath);
            if (reg.IsMatch(filePath))
            {
                return true;
            }

            return false;
        }

        public static void CheckWriteAccess(string path)
        {
            // Success is the absence of an exception. The randomly named file is created with a
            // 1-byte buffer and removed on dispose. A missing or read-only folder throws from
            // File.Create.
            using (FileStream fs =
                File.Create(
                    Path.Combine(
                        path,
                        Path.GetRandomFileName()
                        + ".tmp"),
                    1,
                    FileOptions.DeleteOnClose))
            {
            }
        }

        public static string GetFileNameFriendlyName(string input, bool removeInvalidChars, char invalidFileNameCharReplacement = '-')
        {
            // removes or replaces invalid chars for file names from input string
            string workString = input;

            var invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();
            // The replacement must itself be valid, or the result would still contain invalid
            // characters. This is checked even when removing characters.
            if (invalidFileNameChars.Contains(invalidFileNameCharReplacement))
            {
                throw new ArgumentException("the given replacement char is not a valid char for file names");
            }

            foreach (var invalidChar in invalidFileNameChars)
            {
                if (!removeInvalidChars)
                {
                    workString = workString.Replace(invalidChar, invalidFileNameCharReplacement);
                }
                else
                {
                    // Every occurrence of one invalid character is removed before the next
                    // character is handled. A null input throws here or in Replace.
                    int invalidCharIndex = workString.IndexOf(invalidChar);
                    while (invalidCharIndex >= 0)
                    {
                        workString = workString.Remove(invalidCharIndex, 1);
                        invalidCharIndex = workString.IndexOf(invalidChar);
                    }
                }
            }
            return workString;
        }
    }
}
