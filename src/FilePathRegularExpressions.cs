// In this version of Regular Expressions, paths with additional dots are recognized.
// File names are limited to 255 characters
// Directory names are limited to 255 characters

namespace Microsoft.UltraCam.Core.Managed

{

    /// <summary>
    /// Contains regular expressions for paths and file paths
    /// </summary>
    public static class FilePathRegularExpressions
    {
        /// <summary>
        /// Path seperator
        /// </summary>
        private static readonly string RegExPathSeperator = @"[\\/]";

        /// <summary>
        /// A filename template
        /// </summary>
        private static readonly string RegExName = @"[^\\/"":?*<>|]{1,255}";

        /// <summary>
        /// A filename with extension template
        /// </summary>
        private static readonly string RegExFile = @"(" + RegExName + @"[.]" + RegExName + @")";

        /// <summary>
        /// A disc drive template
        /// </summary>
        private static readonly string RegExDriveLetter = @"([a-zA-Z][:]" + RegExPathSeperator + ")";

        /// <summary>
        /// A relative-path template
        /// </summary>
        private static readonly string RegExRelPathSegment = @"(" + RegExName + @"(" + RegExPathSeperator + RegExName + @")*" + RegExPathSeperator + "?)";

        /// <summary>
        /// An absolute-path template
        /// </summary>
        private static readonly string RegExAbsPathSegment = @"(" + RegExDriveLetter + RegExRelPathSegment + ")";

        /// <summary>
        /// An remote-path template
        /// </summary>
        private static readonly string RegExUncPathSegment = @"(" + RegExPathSeperator + "{2}" + RegExRelPathSegment + ")";

        /// <summary>
        /// The regular expresssion for relative paths
        /// </summary>
        public static readonly string RegExRelPath = @"^" + RegExRelPathSegment + "$";

        /// <summary>
        /// The regular expresssion for absolute paths
        /// </summary>
        public static readonly string RegExAbsPath = @"^(" + RegExDriveLetter + "|" + RegExAbsPathSegment + ")$";

        /// <summary>
        /// The regular expresssion for unc paths
        /// </summary>
        public static readonly string RegExUncPath = @"^" + RegExUncPathSegment + "$";

        /// <summary>
        /// The regular expresssion for paths
        /// </summary>
        public static readonly string RegExPath = @"^(" + RegExDriveLetter + "|" + RegExRelPathSegment + "|" + RegExAbsPathSegment + "|" + RegExUncPathSegment + ")$";


        /// <summary>
        /// The regular expresssion for file paths
        /// </summary>
        public static readonly string RegExFilePath = @"^(" + RegExDriveLetter + "|" + RegExRelPathSegment + "|" + RegExAbsPathSegment + "|" + RegExUncPathSegment + ")" + RegExFile + "$";
    }
}
