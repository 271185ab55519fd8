using System;
using System.IO;
using System.Text;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
	/// <summary>
	/// Provides the logic to read a file that has been stored with the BinaryFileWriter.
	/// </summary>
	internal class BinaryFileReader : IBinaryFileReader
	{
		#region Construction

		public BinaryFileReader()
		{
			// Nothing to do.
			BaseReader = null;
		}

		#endregion
		#region IBinaryFileReader

		/// <summary>
		/// File mode streams from disk; Memory mode loads the whole file up front. On failure, the
		/// error is logged and rethrown.
		/// </summary>
		public IFileHeader OpenRead(string filePath, ReadMode readMode)
		{
			try
			{
				ReadMode = readMode;
				// A reader that was opened before lets go of its file and its current block.
				if (BaseReader != null)
				{
					BaseReader.Close();
				}
				CurrentBlock = null;
				if (readMode == ReadMode.File)
				{
					BaseReader = new BinaryReader(new FileStream(filePath, FileMode.Open, FileAccess.Read));
				}
				else if (readMode == ReadMode.Memory)
				{
					BaseReader = new BinaryReader(new MemoryStream(File.ReadAllBytes(filePath)));
				}
				else
				{
					throw new ArgumentException("Invalid read mode <" + readMode.ToString() + ">.");
				}

				// Read the header of that file at once.
				var headerContent = BaseReader.ReadBytes((Int32)BinaryFileIOFactory.FileHeaderSize);
				// The header is not validated here; use BinaryFileIOFactory.IsFileHeaderValid.
				FileHeader = BinaryFileIOFactory.DecodeFileHeader(headerContent, Encoding.ASCII);
				// Move to start of content
				BaseReader.BaseStream.Position = BinaryFileIOFactory.ContentStartPosition;

				return FileHeader;
			}
			catch (Exception ex)
			{
				Tracer.Error(ex, "Cannot open file <" + filePath + "> for reading.");
				throw;
			}
		}

		/// <summary>
		/// The reader takes over the given stream and closes it on Dispose. The stream must be
		/// positioned at the file start.
		/// </summary>
		public IFileHeader OpenRead(Stream stream)
		{
			try
			{
				ReadMode = ReadMode.Memory;
				// The current block of a stream that was opened before does not apply.
				CurrentBlock = null;
				BaseReader = new BinaryReader(stream);

				// Read the header of that file at once.
				var headerContent = BaseReader.ReadBytes((Int32)BinaryFileIOFactory.FileHeaderSize);
				FileHeader = BinaryFileIOFactory.DecodeFileHeader(headerContent, Encoding.ASCII);
				// Move to start of content
				BaseReader.BaseStream.Position = BinaryFileIOFactory.ContentStartPosition;

				return FileHeader;
			}
			catch (Exception ex)
			{
				Tracer.Error(ex, "Cannot open memory stream for reading.");
				throw;
			}
		}

		/// <summary>
		/// Returns false rather than throwing on any failure. The stream position and current block
		/// are reset in all cases.
		/// </summary>
		public bool CheckHealth()
		{
			try
			{
				// Checks the following items:
				//  The data size retrieved.
				//  The tailing pattern at the end of the data.
				BaseReader.BaseStream.Position = BinaryFileIOFactory.ContentStartPosition;

				// Check: Validate the dataSize
				if (FileHeader.DataSize + BinaryFileIOFactory.FileSignatureSize + sizeof(Int64) !=
					BaseReader.BaseStream.Length)
				{
					throw new InvalidOperationException("Invalid stored data size.");
				}

				// Browse to the end of the data, from the first block on.
				// Note: Could be done faster, since we know now that all blocks in-between have been stored correctly.
				CurrentBlock = null;
				bool? fileEndReached = IsFileEndReached();
				// Walks the block headers only. A size that overruns the stream makes the position
				// skip past the pattern offset, and the loop never sees null.
				while (fileEndReached == false)
				{
					GoToNextBlock();
					fileEndReached = IsFileEndReached();
				}

				if (fileEndReached == null)
				{
					return CheckValidatePattern();
				}
				// The end of the stream was reached with no pattern position hit first, so the last
				// block overlaps the pattern.
				return false;
			}
			catch (Exception ex)
			{
				Tracer.Error(ex, "Failed to check file health.");
				return false;
			}
			finally
			{
				// Reset at the end of the function
				BaseReader.BaseStream.Position = BinaryFileIOFactory.ContentStartPosition;
				CurrentBlock = null;
			}
		}

		/// <summary>
		/// Go to the block with the given identifier.
		/// </summary>
		/// <param name="blockIdentifier"></param>
		/// <returns>True: Block with blockIdentifier found.</returns>
		public bool GoToBlock(string blockIdentifier)
		{
			// Check if initialization is required - if so, go to the beginning of the content.
			if (CurrentBlock == null)
			{
				BaseReader.BaseStream.Position = BinaryFileIOFactory.ContentStartPosition;
				// On first use, the first block becomes the current block, so an empty content
				// fails here.
				ReadBlockHeader(out string foundIdentifier, out Int32 foundSize);
				UpdateCurrentBlockInformation(BinaryFileIOFactory.ContentStartPosition, foundIdentifier, foundSize);
				// Go to the beginning of that block.
				BaseReader.BaseStream.Position = BinaryFileIOFactory.ContentStartPosition;
			}

			// Check if already at the right position.
			if (String.Compare(CurrentBlock.Identifier, blockIdentifier) == 0)
			{
				BaseReader.BaseStream.Position = CurrentBlock.StartPosition;
				return true;
			}

			// Store previous block
			var previousBlock = new CurrentBlockInformation(CurrentBlock);

			// Try go to the next block.
			BaseReader.BaseStream.Position = CurrentBlock.EndPosition;
			try
			{
				var result = GoToBlock(blockIdentifier, CurrentBlock.EndPosition, true);

				// Check if block not found or another error occured
				if (!result)
				{
					// Go back to the previous block
					CurrentBlock = previousBlock;
					BaseReader.BaseStream.Position = CurrentBlock.StartPosition;
				}

				return result;
			}
			catch (Exception ex)
			{
				CurrentBlock = previousBlock;
				BaseReader.BaseStream.Position = CurrentBlock.StartPosition;
				Tracer.Error(ex, "Failed to navigate to block <" + blockIdentifier + ">.");
				throw;
			}
		}

		/// <summary>
		/// Reads a block that contains single content.
		/// It is asserted, that the correct block can be found. Otherwise an exception will occur.
		/// </summary>
		/// <param name="blockIdentifier"></param>
		/// <returns></returns>
		public IBlockSingle ReadBlock(string blockIdentifier)
		{
			try
			{
				var blockStartPosition = BaseReader.BaseStream.Position;
				ReadBlockHeader(out string foundIdentifier, out Int32 blockSize);

				if (String.Compare(blockIdentifier, foundIdentifier) != 0)
				{
					throw new InvalidOperationException("Invalid block identifier.");
				}
				if (blockSize < 0)
				{
					throw new InvalidOperationException("Block size must be equal or bigger than zero.");
				}
				// Rejects a size larger than the bytes left, before anything is allocated.
				EnsureBlockContentAvailable(blockSize);

				// Read the block content
				var blockContent = BaseReader.ReadBytes((Int32)blockSize);
				// Update repository of current block.
				UpdateCurrentBlockInformation(blockStartPosition, foundIdentifier, blockSize);
				// Return the block generated
				return new BlockSingle(blockIdentifier, blockContent);
			}
			catch (Exception ex)
			{
				if (null == CurrentBlock)
				{
					BaseReader.BaseStream.Position = BinaryFileIOFactory.ContentStartPosition;
				}
				else
				{
					BaseReader.BaseStream.Position = CurrentBlock.StartPosition;
				}
				Tracer.Error(ex, "Failed to read block. (identifier=<" + blockIdentifier + ">).");
				throw;
			}
		}

		/// <summary>
		/// Reads a block that contains can contain multiple data entries.
		/// It is asserted, that the correct block can be found. Otherwise an exception will occur.
		/// </summary>
		/// <param name="blockIdentifier"></param>
		/// <returns></returns>
		public IBlockMulti ReadBlock(string blockIdentifier, MultiBlockType blockType)
		{
			try
			{
				var blockStartPosition = BaseReader.BaseStream.Position;
				ReadBlockHeader(out string foundIdentifier, out Int32 blockSize);

				if (String.Compare(blockIdentifier, foundIdentifier) != 0)
				{
					throw new InvalidOperationException("Invalid block identifier.");
				}
				if (blockSize < 0)
				{
					throw new InvalidOperationException("Block size must be equal or bigger than zero.");
				}

				EnsureBlockContentAvailable(blockSize);

				// Read the entries.
				var entries = new System.Collections.Generic.List<IEntry>();

				if (blockType == MultiBlockType.Array)
				{
					var entryCount = BaseReader.ReadInt32();
					var entrySize = BaseReader.ReadInt32();

					// The two Int32 values take 8 of the block size bytes. The product is computed
					// in Int64 so a large count times size cannot overflow. Example: 3 entries of
					// 4 bytes need a block size of at least 20.
					if (entryCount < 0 || entrySize < 0 ||
						(Int64)entryCount * entrySize > (Int64)blockSize - 2 * sizeof(Int32))
					{
						throw new InvalidOperationException($"Invalid array entries. (count=<{entryCount}> size=<{entrySize}> blockSize=<{blockSize}>)");
					}

					for (var contentIndex = 0; contentIndex < entryCount; ++contentIndex)
					{
						var entryBuffer = new Byte[entrySize];
						var readSize = BaseReader.Read(entryBuffer, 0, (Int32)entrySize);
						if (readSize != entrySize)
						{
							throw new InvalidOperationException($"Invalid block size. (size=<{readSize}> expected=<{entrySize}>");
						}

						entries.Add(new Entry(entryBuffer));
					}
				}
				else if (blockType == MultiBlockType.List)
				{
					var entryCount = BaseReader.ReadInt32();
					// Each entry size prefix takes 4 bytes. The first check only proves the
					// prefixes fit, and each entry size is then checked against what is left.
					Int64 remainingSize = (Int64)blockSize - sizeof(Int32);

					if (entryCount < 0 || (Int64)entryCount * sizeof(Int32) > remainingSize)
					{
						throw new InvalidOperationException($"Invalid list entry count. (count=<{entryCount}> blockSize=<{blockSize}>)");
					}

					for (var contentIndex = 0; contentIndex < entryCount; ++contentIndex)
					{
						var entrySize = BaseReader.ReadInt32();
						remainingSize -= sizeof(Int32);

						if (entrySize < 0 || entrySize > remainingSize)
						{
							throw new InvalidOperationException($"Invalid list entry size. (size=<{entrySize}> remaining=<{remainingSize}>)");
						}
						remainingSize -= entrySize;

						var entryBuffer = new Byte[entrySize];
						var readSize = BaseReader.Read(entryBuffer, 0, entrySize);
						if (readSize != entrySize)
						{
							throw new InvalidOperationException($"Invalid block size. (size=<{readSize}> expected=<{entrySize}>");
						}

						entries.Add(new Entry(entryBuffer));
					}
				}
				else
				{
					throw new InvalidOperationException("Invalid multi block type.");
				}

				// Update repository of current block.
				UpdateCurrentBlockInformation(blockStartPosition, foundIdentifier, blockSize);
				// Return the block generated
				if (blockType == MultiBlockType.Array)
				{
					// The block size passed on is the one read from the file, not one recomputed
					// from the entries.
					return new BlockArray(blockIdentifier, blockSize, entries);
				}
				else
				{
					return new BlockList(blockIdentifier, blockSize, entries);
				}
			}
			catch (Exception ex)
			{
				if (null == CurrentBlock)
				{
					BaseReader.BaseStream.Position = BinaryFileIOFactory.ContentStartPosition;
				}
				else
				{
					BaseReader.BaseStream.Position = CurrentBlock.StartPosition;
				}
				Tracer.Error(ex, "Failed to read block. (identifier=<" + blockIdentifier + "> blockType=<" + blockType + ">)");
				throw;
			}
		}

		#endregion

		#region Implementation
		public IFileHeader FileHeader { get; private set; }
		public ReadMode ReadMode { get; private set; }

		private CurrentBlockInformation CurrentBlock { get; set; }
		private BinaryReader BaseReader { get; set; }


		/// <summary>
		/// Advances to the block after the current one, or to the first block. Returns false at the
		/// stream end or at the pattern.
		/// </summary>
		private bool GoToNextBlock()
		{
			Int64 blockStartPosition;
			string blockIdentifier;
			Int32 blockSize;
			try
			{
				if (CurrentBlock == null)
				{
					BaseReader.BaseStream.Position = BinaryFileIOFactory.ContentStartPosition;
				}
				else
				{
					BaseReader.BaseStream.Position = CurrentBlock.EndPosition;
				}

				blockStartPosition = BaseReader.BaseStream.Position;
				if (IsFileEndReached() != false)
				{
					return false;
				}
				ReadBlockHeader(out blockIdentifier, out blockSize);
				UpdateCurrentBlockInformation(blockStartPosition, blockIdentifier, blockSize);
			}
			catch (Exception ex)
			{
				if (null == CurrentBlock)
				{
					BaseReader.BaseStream.Position = BinaryFileIOFactory.ContentStartPosition;
				}
				else
				{
					BaseReader.BaseStream.Position = CurrentBlock.StartPosition;
				}

				throw new InvalidOperationException("Failed to navigate to the next block.", ex);
			}

			return true;
		}

		/// <summary>
		/// Assumes the position is just after the block header.
		/// </summary>
		private void EnsureBlockContentAvailable(Int32 blockSize)
		{
			if (blockSize > BaseReader.BaseStream.Length - BaseReader.BaseStream.Position)
			{
				throw new InvalidOperationException($"Block size exceeds the stored data. (size=<{blockSize}>)");
			}
		}

		private bool CheckValidatePattern()
		{
			var patternContent = BaseReader.ReadBytes((Int32)BinaryFileIOFactory.ValidatePatternSize);
			return BinaryFileIOFactory.CheckValidatePattern(patternContent);
		}

		private void ReadBlockHeader(out string blockIdentifier, out Int32 blockSize)
		{
			blockIdentifier = String.Empty;
			blockSize = -1;

			var blockHeaderContent = BaseReader.ReadBytes((Int32)BinaryFileIOFactory.BlockHeaderSize);
			BinaryFileIOFactory.DecodeBlockHeader(out blockIdentifier, out blockSize, blockHeaderContent, Encoding.ASCII);
		}

		/// <summary>
		/// Scans block by block. At the file end it restarts from the content start with
		/// nextDirection false, and then stops once it reaches startPosition again, so it makes one
		/// full wrap.
		/// </summary>
		private bool GoToBlock(string blockIdentifier, Int64 startPosition, bool nextDirection)
		{
			// This is an intended recursive function.
			// It browses thru blocks. On the correct direction (next direction) it will
			// get a block in a deeper layer - see recursive call. Based on the type
			// of the parent block, the written direction sheme can lead to an endless loop.
			//
			// The endless loop sometimes occurs when the end of the current list is reached.
			// To fix this, the direction will be changed - this is valid, since GoToNextBlock()
			// is tried first. For this reason if it is not done successfully, it must be necessary to
			// change the block direction.
			//

			// Check if not at the right direction
			if ((BaseReader.BaseStream.Position >= startPosition) && (nextDirection == false))
			{
				return false;
			}
			// Check if end of file is reached
			if (IsFileEndReached() != false)
			{
				// Wraps to the start; the search in the second pass only runs up to startPosition.
				BaseReader.BaseStream.Position = BinaryFileIOFactory.ContentStartPosition;
				return GoToBlock(blockIdentifier, startPosition, false);
			}

			// Read block header
			var blockStartPosition = BaseReader.BaseStream.Position;
			ReadBlockHeader(out string foundIdentifier, out Int32 foundSize);
			// The current block changes before the match is known; the public GoToBlock restores
			// it on a miss.
			UpdateCurrentBlockInformation(blockStartPosition, foundIdentifier, foundSize);

			// Check that stored values are valid
			if (foundSize < 0)
			{
				throw new InvalidOperationException("Block size must be bigger than zero.");
			}

			// Check if block found
			if (String.Compare(blockIdentifier, foundIdentifier) == 0)
			{
				// A found block leaves the stream at its header, ready for ReadBlock.
				BaseReader.BaseStream.Position = CurrentBlock.StartPosition;
				return true;
			}

			BaseReader.BaseStream.Position = CurrentBlock.EndPosition;
			return GoToBlock(blockIdentifier, startPosition, nextDirection);
		}

		/// <summary>
		/// True means at the stream end, null means at the validation pattern, and false means a
		/// block header is expected next.
		/// </summary>
		private bool? IsFileEndReached()
		{
			// Case: End of stream has been reached
			// Case: Start of the validation pattern has been reached
			// Case: We are not at the end of the file 
			// Note: Could be removed inside GoToBlock with BaseReader.BaseStream.Position < BaseReader.BaseStream.Length,
			//       however this way is favored.
			if (BaseReader.BaseStream.Position == BaseReader.BaseStream.Length)
			{
				return true;
			}
			else if (BaseReader.BaseStream.Position == (BaseReader.BaseStream.Length - BinaryFileIOFactory.ValidatePatternSize))
			{
				return null;
			}
			return false;
		}

		private void UpdateCurrentBlockInformation(Int64 blockStartPosition, string blockIdentifier, Int32 blockSize)
		{
			if (CurrentBlock == null)
			{
				CurrentBlock = new CurrentBlockInformation(blockStartPosition, blockIdentifier, blockSize);
			}
			else
			{
				CurrentBlock.StartPosition = blockStartPosition;
				CurrentBlock.Identifier = blockIdentifier;
				CurrentBlock.Size = blockSize;
			}
		}

		/// <summary>
		/// Tracks the current block; the end position includes the 8-byte header. Example: start 24
		/// and size 10 give an end of 42.
		/// </summary>
		private class CurrentBlockInformation
		{
			#region Construction

			public CurrentBlockInformation()
			{
				StartPosition = -1;
				Size = -1;
			}
			public CurrentBlockInformation(Int64 startPosition, string identifier, Int32 size)
			{
				StartPosition = startPosition;
				Identifier = identifier;
				Size = size;
			}
			public CurrentBlockInformation(CurrentBlockInformation blockInformation)
			{
				StartPosition = blockInformation.StartPosition;
				Identifier = blockInformation.Identifier;
				Size = blockInformation.Size;
			}
			#endregion
			#region Properties

			public Int64 StartPosition { get; set; }
			public string Identifier { get; set; }
			public Int32 Size { get; set; }

			public Int64 EndPosition
			{
				get
				{
					return StartPosition + Size + BinaryFileIOFactory.BlockHeaderSize;
				}
			}
			#endregion
		}

		#endregion
		#region IDispose

		~BinaryFileReader()
		{
			Dispose(false);
		}

		/// <summary>
		/// Closing BaseReader also closes the stream it was created on, including one passed to
		/// OpenRead(Stream).
		/// </summary>
		public void Dispose()
		{
			if (!m_Disposed)
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		private void Dispose(bool disposing)
		{
			if (!m_Disposed)
			{
				m_Disposed = true;

				if (disposing)
				{
					// Called  by the user - the managed code should be disposed.
					if (BaseReader != null)
    {
						BaseReader.Close();
						BaseReader = null;
					}
					FileHeader = null;
					CurrentBlock = null;
				}
			}
		}

		private bool m_Disposed = false;

		#endregion
	}
}
