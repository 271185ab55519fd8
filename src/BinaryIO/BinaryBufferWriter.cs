using System;
using System.IO;
using System.Text;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
    /// <summary>
    /// Writes to a binary buffer.
    /// </summary>
    public class BinaryBufferWriter : IDisposable
    {
        #region Public Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public BinaryBufferWriter()
        {
            // The stream grows as needed, with no fixed capacity.
            m_Stream = new MemoryStream();
            m_MemoryWriter = new System.IO.BinaryWriter(m_Stream);
        }

        /// <summary>
        /// Returns the stream array as a byte array.
        /// </summary>
        /// <returns>The byte array containing the stream.</returns>
        public byte[] GetBuffer()
        {
            // ToArray copies only the bytes written, without the stream's unused capacity, and the
            // copy is taken at the time of the call.
            return m_Stream.ToArray();
        }
        /// <summary>
        /// Writes a boolean in the stream.
        /// </summary>
        /// <param name="content">The boolean to write.</param>
        public void Write(bool content)
        {
            m_MemoryWriter.Write(content);
        }

        /// <summary>
        /// Writes an SByte in the stream.
        /// </summary>
        /// <param name="content">The sbyte to write.</param>
        public void Write(SByte content)
        {
            m_MemoryWriter.Write(content);
        }

        /// <summary>
        /// Writes a byte in the stream.
        /// </summary>
        /// <param name="content">The byte to write.</param>
        public void Write(byte content)
        {
            m_MemoryWriter.Write(content);
        }

        /// <summary>
        /// Writes an array of byte in the stream. The lenght is not written.
        /// </summary>
        /// <param name="content">The byte array to write.</param>
        public void Write(byte[] content)
        {
            // No length prefix is written, so the reader must know the count by other means. A
            // null array throws.
            m_MemoryWriter.Write(content);
        }

        /// <summary>
        /// Writes a double in the stream.
        /// </summary>
        /// <param name="content">The double to write.</param>
        public void Write(double content)
        {
            m_MemoryWriter.Write(content);
        }

        /// <summary>
        /// Writes a float in the stream.
        /// </summary>
        /// <param name="content">The float to write.</param>
        public void Write(Single content)
        {
            m_MemoryWriter.Write(content);
        }

        /// <summary>
        /// Writes an Int32 in the stream.
        /// </summary>
        /// <param name="content">The Int32 to write.</param>
        public void Write(Int32 content)
        {
            m_MemoryWriter.Write(content);
        }

        /// <summary>
        /// Writes an Int64 in stream.
        /// </summary>
        /// <param name="content">The Int64 to write.</param>
        public void Write(Int64 content)
        {
            m_MemoryWriter.Write(content);
        }

        /// <summary>
        /// Writes an Int16 in the stream.
        /// </summary>
        /// <param name="content">The Int16 to write.</param>
        public void Write(Int16 content)
        {
            m_MemoryWriter.Write(content);
        }

        /// <summary>
        /// Writes a UInt32 in the stream.
        /// </summary>
        /// <param name="content">The UInt32 to write.</param>
        public void Write(UInt32 content)
        {
            m_MemoryWriter.Write(content);
        }

        /// <summary>
        /// Writes a UInt64 in the stream.
        /// </summary>
        /// <param name="content">The UInt64 to write.</param>
        public void Write(UInt64 content)
        {
            m_MemoryWriter.Write(content);
        }

        /// <summary>
        /// Writes a UInt16 in the stream.
        /// </summary>
        /// <param name="content">The UInt16 to write.</param>
        public void Write(UInt16 content)
        {
            m_MemoryWriter.Write(content);
        }

        /// <summary>
        /// Writes a string in the stream.
        /// </summary>
        /// <param name="content">The string to write.</param>
        /// <param name="textEncoding">The encoding of the string.</param>
        public void Write(string content, Encoding textEncoding)
        {
            // A null content throws here. An empty string writes a length of 0 and no bytes.
            byte[] byteContent = textEncoding.GetBytes(content);
            // The length is the byte count after encoding. For example, "ab" in Unicode gives 4
            // and in UTF-8 gives 2.
            m_MemoryWriter.Write((int)byteContent.Length);
            this.Write(byteContent);
        }

        /// <summary>
        /// Writes a string in Unicode in the stream.
        /// </summary>
        /// <param name="content">The string to write.</param>
        public void WriteUTF16(string content)
        {
            // Same format as WriteUnicode: little-endian UTF-16, read back with ReadStringUTF16 or
            // ReadStringUnicode.
            this.WriteUnicode(content);
        }
        /// <summary>
        /// Writes a string Unicode in the stream.
        /// </summary>
        /// <param name="content">The string to write.</param>
        public void WriteUnicode(string content)
        {
            this.Write(content, Encoding.Unicode);
        }

        /// <summary>
        /// Writes a string UTF8 in the stream.
        /// </summary>
        /// <param name="content">The string to write.</param>
        public void WriteUTF8(string content)
        {
            this.Write(content, Encoding.UTF8);
        }

        /// <summary>
        /// Writes a string extended ASCII in the stream.
        /// </summary>
        /// <param name="content">The string to write.</param>
        public void WriteExtendedASCII(string content)
        {
            // Characters that code page 437 cannot represent are replaced during encoding, so they
            // may not round-trip.
            this.Write(content, Encoding.GetEncoding(437));
        }

        /// <summary>
        /// Closes stream and the memory writer.
        /// </summary>
        public void Close()
        {
            // After Close, GetBuffer still works because MemoryStream.ToArray is allowed on a
            // closed stream, but further writes throw.
            m_Stream.Close();
            m_MemoryWriter.Close();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose Stream and memory writer
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);  
        }
        #endregion

        #region Private Methods

        private System.IO.BinaryWriter m_MemoryWriter;
        private MemoryStream m_Stream;
        private bool m_Disposed;

        /// <summary>
        /// On the finalizer path the stream and writer are not touched, since they may already have
        /// been finalized.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    m_Stream.Dispose();
                    m_MemoryWriter.Dispose();
                }
            }
            m_Disposed = true;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~BinaryBufferWriter()
        {
            Dispose(false);
        }
        #endregion
    }
   
}
