using System;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
	/// <summary>
	/// Defines the file format structure in the current version.
	/// </summary>
	public class Definitions
	{
		/// <summary>
		/// Written as a little-endian UInt32, this gives the same bytes as
		/// BinaryFileIOFactory.ValidatePattern; the two must be changed together.
		/// </summary>
		internal const UInt32 VALIDATE_PATTERN = 2857740885;

		public const string FileSignatureMSP2 = "MSP2";
	}
}
