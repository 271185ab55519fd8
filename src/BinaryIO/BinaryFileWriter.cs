using System;
using System.IO;
using System.Text;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
	/// <summary>
	/// Provides the logic to write a binary file.
	/// This class must not be used directly. Use derived classes instead.
	/// </summary>
	/// <remarks>
	/// Be consistent with BinaryFileReader
	/// </remarks>
	internal abstract class BinaryFileWriter
	{
		#region Construction

		/// <summary>
		/// The constructor sets the signature position to 0; WriteHeader records the real position.
		/// </summary>
		public BinaryFileWriter(int blockIdentifierLength)
		{
			BlockIdentifierLength = blockIdentifierLength;
			FileSignatureLength = 0;
		}
		#endregion

		#region WriteHelper

		/// <summary>
		/// Header layout: 4-byte signature, Int64 data size placeholder, 4-byte identifier, Int32
		/// generation, Int32 version, 24 bytes in all, matching FileHeaderSize.
		/// </summary>
		public bool WriteHeader(
			System.IO.BinaryWriter writer, string fileSignature, string fileIdentifier, int fileGeneration, int dataVersion)
		{
			// Write fileSignature
			writer.Write(Encoding.ASCII.GetBytes(fileSignature));
			// Data size is unkown for the moment and will be written at the end of writing
			// Store where to write it
			FileSignatureLength = writer.BaseStream.Position;
			// Placeholder, overwritten in Close once the final length is known.
			writer.Write((Int64)0);

			// Write fileIdentifier
			writer.Write(Encoding.ASCII.GetBytes(fileIdentifier));
			// Write fileGeneration
			writer.Write(fileGeneration);
			// Write dataVersion
			writer.Write(dataVersion);

			return true;
		}

		/// <summary>
		/// Data size counts every byte after the size field, including the pattern. Example: a
		/// 24-byte header, one 8-byte block header with 10 content bytes and the pattern gives a
		/// length of 46, stored as 46 - 4 - 8 = 34.
		/// </summary>
		public void Close(System.IO.BinaryWriter writer)
		{
			// The pattern must be appended before the length is taken, so that it is counted in
			// the data size.
			writer.Write(Definitions.VALIDATE_PATTERN);
			// Goto that pre-stored position
			writer.BaseStream.Position = FileSignatureLength;
			// Write dataSize
			writer.Write(writer.BaseStream.Length - FileSignatureLength - sizeof(Int64));
			writer.Close();
		}

		public IBlockSingleHandle CreateBlock(string blockIdentifier)
		{
			if (blockIdentifier.Length != BlockIdentifierLength)
			{
				throw new ArgumentException("Invalid block identifier size");
			}

			return new BlockSingleHandle(blockIdentifier);
		}

		public IBlockMultiHandle CreateBlockArray(string blockIdentifier)
		{
			if (blockIdentifier.Length != BlockIdentifierLength)
			{
				throw new ArgumentException("Invalid block identifier size");
			}

			return new BlockArrayHandle(blockIdentifier);
		}

		public IBlockMultiHandle CreateBlockList(string blockIdentifier)
		{
			if (blockIdentifier.Length != BlockIdentifierLength)
			{
				throw new ArgumentException("Invalid block identifier size");
			}

			return new BlockListHandle(blockIdentifier);
		}

		#endregion
		#region Member

		private int BlockIdentifierLength { get; set; }
		private Int64 FileSignatureLength { get; set; }

		#endregion
	}
}
