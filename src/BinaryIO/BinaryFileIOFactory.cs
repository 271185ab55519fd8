/*
 * Creates readers and writers for the block file format and holds the fixed header layout shared
 * by both sides. The writer writes a 24-byte file header and then blocks of 8-byte headers plus
 * content. The reader decodes them with DecodeFileHeader and DecodeBlockHeader, and checks the
 * trailing pattern with CheckValidatePattern. IsFileHeaderValid is a separate check a caller runs
 * on a decoded header against expected values.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
	public static class BinaryFileIOFactory
	{
		static public IBinaryFileReader CreateBinaryFileReader()
		{
			return new BinaryFileReader();
		}

		static public IBinaryFileWriter CreateBinaryFileWriter(string fileSignature)
		{
			// Only the MSP2 signature has a writer; any other signature throws
			// NotSupportedException.
			if (fileSignature == Definitions.FileSignatureMSP2)
			{
				return new BinaryFileWriterMSP2();
			}

			throw new NotSupportedException();
		}

		/// <summary>
		/// Every check runs even after one fails, so each mismatch is logged. The generation must
		/// lie in 1..maxFileGeneration; for a max of 3, generations 0 and 4 are both rejected.
		/// </summary>
		static public bool IsFileHeaderValid(
			IFileHeader fileHeader, string expectedFileSignature, string expectedFileIdentifier, Int32 maxFileGeneration)
		{
			bool result = true;

			// Check that the right file signature is used
			if (String.Compare(fileHeader.FileSignature, expectedFileSignature) != 0)
			{
				result = false;
				Tracer.Error("Invalid file signature. (signature=<{0}> expected=<{1}>)",
					fileHeader.FileSignature, expectedFileSignature);
			}
			// Check that the right file identifier is used
			if (String.Compare(fileHeader.FileIdentifier, expectedFileIdentifier) != 0)
			{
				result = false;
				Tracer.Error("Invalid file identfier. (identfier=<{0}> expected=<{1}>)",
					fileHeader.FileIdentifier, expectedFileIdentifier);
			}
			// Check that the file generation is supported
			if (fileHeader.FileGeneration <= 0 || fileHeader.FileGeneration > maxFileGeneration)
			{
				result = false;
				Tracer.Error("Invalid file generation. (generation=<{0}> expected=<{1}>)",
					fileHeader.FileGeneration.ToString(), maxFileGeneration.ToString());
			}

			return result;
		}

		/// <summary>
		/// Layout: 4 signature bytes, 8-byte data size, 4 identifier bytes, 4-byte generation,
		/// 4-byte version, giving 4+8+4+4+4 = 24 = FileHeaderSize.
		/// </summary>
		static internal IFileHeader DecodeFileHeader(Byte[] content, Encoding encoding)
		{
			FileHeader result = new FileHeader();
			using (BinaryReader reader = new BinaryReader(new MemoryStream(content)))
			{
				result.FileSignature = encoding.GetString(reader.ReadBytes((Int32)FileSignatureSize));
				result.DataSize = reader.ReadInt64();
				result.FileIdentifier = encoding.GetString(reader.ReadBytes((Int32)FileIdentifierSize));
				result.FileGeneration = reader.ReadInt32();
				result.DataVersion = reader.ReadInt32();
			}

			return result;
		}

		/// <summary>
		/// A block header is a 4-byte identifier followed by an Int32 content size, 8 bytes in all
		/// (BlockHeaderSize).
		/// </summary>
		static internal void DecodeBlockHeader(
			out string blockIdentifier, out Int32 blockSize, Byte[] content, Encoding encoding)
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(content)))
			{
				blockIdentifier = encoding.GetString(reader.ReadBytes((Int32)BlockIdentifierSize));
				blockSize = reader.ReadInt32();
			}
		}

		static internal bool CheckValidatePattern(Byte[] validatePatternContent)
		{
			return validatePatternContent.SequenceEqual(ValidatePattern);
		}

		static readonly internal Byte[] ValidatePattern = new Byte[] { 0x55, 0xAA, 0x55, 0xAA };

		internal const int FileSignatureSize = 4;
		internal const int FileIdentifierSize = 4;
		internal const int BlockIdentifierSize = 4;
		internal const int ValidatePatternSize = 4;
		internal const int FileHeaderSize = 24;
		internal const int BlockHeaderSize = 8;

		/// <summary>
		/// Content begins directly after the 24-byte file header.
		/// </summary>
		internal const int ContentStartPosition = FileHeaderSize;
	}
}
