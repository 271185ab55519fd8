/*
 * Writes MSP2 files, either to a new file or to a memory stream handed back to the caller.
 * OpenWrite must come first: it creates the shared writer and writes the header with a placeholder
 * data size. Each WriteBlock then appends one block through a writer from BlockWriterFactory that
 * wraps that same writer, so blocks follow each other in call order. Close finishes the file by
 * appending the validate pattern and back-filling the data size.
 */
using System;
using System.IO;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
	internal class BinaryFileWriterMSP2 : BinaryFileWriter, IBinaryFileWriter
	{
		#region Member

		private System.IO.BinaryWriter m_Writer = null;
		private Stream m_Stream = null;

		#endregion

		#region Construction

		public BinaryFileWriterMSP2()
			: base(BinaryFileIOFactory.BlockIdentifierSize)
		{
			// Nothing to do.
		}

		#endregion

		#region IBinaryFileWriter
		
		public bool OpenWrite(string filePath, string fileIdentifier, int fileGeneration, int dataVersion)
		{
			// The header stores the identifier in a fixed 4-byte field, so any other length is
			// rejected before the file is created.
			if (fileIdentifier.Length != BinaryFileIOFactory.FileIdentifierSize)
			{
				throw new ArgumentException("Invalid file identifier size");
			}

			// FileMode.Create replaces an existing file at that path.
			m_Stream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
			m_Writer = new System.IO.BinaryWriter(m_Stream);

			return WriteHeader(
				m_Writer,
				Definitions.FileSignatureMSP2,
				fileIdentifier,
				fileGeneration,
				dataVersion);
		}

		public bool OpenWrite(out MemoryStream memoryStream,
			string fileIdentifier, int fileGeneration, int dataVersion)
		{
			// The out parameter is assigned before the check so it holds null if the method
			// throws.
			memoryStream = null;

			if (fileIdentifier.Length != BinaryFileIOFactory.FileIdentifierSize)
			{
				throw new ArgumentException("Invalid file identifier size");
			}

			memoryStream = new MemoryStream();
			m_Stream = memoryStream;
			m_Writer = new System.IO.BinaryWriter(m_Stream);

			return WriteHeader(
				m_Writer,
				Definitions.FileSignatureMSP2,
				fileIdentifier,
				fileGeneration,
				dataVersion);
		}

		public void WriteBlock(IBlockSingle block)
		{
			if (block.BlockIdentifier.Length != BinaryFileIOFactory.BlockIdentifierSize)
			{
				throw new ArgumentException("Invalid block identifier size");
			}

			ISingleBlockWriter writer = null;
			// A new block writer is made per call, but all of them write through the shared
			// m_Writer at its current position.
			writer = BlockWriterFactory.Create<ISingleBlockWriter>(m_Writer);
			writer.WriteBlock(block);
		}

		public void WriteBlock(IBlockMulti block)
		{
			if (block.BlockIdentifier.Length != BinaryFileIOFactory.BlockIdentifierSize)
			{
				throw new ArgumentException("Invalid block identifier size");
			}

			IBlockWriter writer = null;
			// Any type other than Array is written as a list.
			if (block.Type == MultiBlockType.Array)
			{
				writer = BlockWriterFactory.Create<IArrayBlockWriter>(m_Writer);
			}
			else
			{
				writer = BlockWriterFactory.Create<IListBlockWriter>(m_Writer);
			}
			writer.WriteBlock(block);
		}

		public void Close()
		{
			// The base appends the pattern, seeks back to just after the 4-byte signature, and
			// writes length - 12 as the data size. A file of 24 header + 18 block + 4 pattern = 46
			// bytes stores 34, which the reader checks as 34 + 4 + 8 = 46.
			base.Close(m_Writer);
		}

		#endregion

		#region Dispose

		~BinaryFileWriterMSP2()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls harmless.
			if (!m_Disposed)
			{
				if (disposing)
				{
					// Called  by the user - the managed code should be disposed.
					if (m_Stream != null)
					{
						m_Stream.Dispose(); // This will call Close()
					}
					if (m_Writer != null)
					{
						m_Writer.Dispose();
					}
				}
			}

			m_Disposed = true;
		}

		private bool m_Disposed = false;

		#endregion
	}
}
