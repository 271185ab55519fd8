using System;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
	/// <summary>
	/// Holds the decoded file header fields; the parameterless constructor sets the numeric fields
	/// to -1 until they are read.
	/// </summary>
	internal class FileHeader : IFileHeader
	{
		#region Construction

		public FileHeader()
		{
			DataSize = -1;
			FileGeneration = -1;
			DataVersion = -1;
		}

		/// <summary>
		/// Stores all five header fields as given, with no checks.
		/// </summary>
		public FileHeader(string fileSignature, Int64 dataSize, string fileIdentifier, Int32 fileGeneration, Int32 dataVersion)
		{
			FileSignature = fileSignature;
			DataSize = dataSize;
			FileIdentifier = fileIdentifier;
			FileGeneration = fileGeneration;
			DataVersion = dataVersion;
		}
		#endregion
		public string FileSignature { get; set; }
		public Int64 DataSize { get; set; }
		public string FileIdentifier { get; set; }
		public Int32 FileGeneration { get; set; }
		public Int32 DataVersion { get; set; }
	}
}
