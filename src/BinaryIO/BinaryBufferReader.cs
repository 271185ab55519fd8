using System;
using System.IO;
using System.Text;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
    /// <summary>
    /// Reads from a binary buffer
    /// </summary>
    public class BinaryBufferReader : IDisposable
    {
        #region Public Methods
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="buffer">The buffer to read from.</param>
        public BinaryBufferReader(BinaryBuffer buffer)
        {
            // GetBuffer's array is wrapped directly. The stream starts at position 0 and reads up
            // to the array's full length.
            m_Stream = new MemoryStream(buffer.GetBuffer());
            m_MemoryReader = new BinaryReader(m_Stream);
        }

        /// <summary>
        /// Gets the position in the stream.
        /// </summary>
        public long Position
        {
            get
            {
                return m_Stream.Position;
            }
        }

        /// <summary>
        /// Reads a boolean from the buffer returns it.
        /// </summary>
        /// <returns>The boolean readed from stream.</returns>
        public bool ReadBool()
        {
            return m_MemoryReader.ReadBoolean();
        }

        /// <summary>
        /// Reads an SByte from the buffer returns it.
        /// </summary>
        /// <returns>The SByte readed from stream.</returns>
        public SByte ReadSByte()
        {
            return m_MemoryReader.ReadSByte();
        }

        /// <summary>
        /// Reads a byte from the buffer returns it.
        /// </summary>
        /// <returns>The byte readed from stream.</returns>
        public byte ReadByte()
        {
            return m_MemoryReader.ReadByte();
        }

        /// <summary>
        /// Reads an array of bytes from the buffer returns it.
        /// </summary>
        /// <param name="count">The number of bytes to read.</param>
        /// <returns>The array of bytes readed from stream.</returns>
        public byte[] ReadBytes(int count)
        {
            // Near the end of the stream, this returns fewer bytes than count and does not throw.
            return m_MemoryReader.ReadBytes(count);
        }

        /// <summary>
        /// Reads a double from the buffer returns it.
        /// </summary>
        /// <returns>The double readed from stream.</returns>
        public double ReadDouble()
        {
            return m_MemoryReader.ReadDouble();
        }

        /// <summary>
        /// Reads a float from the buffer returns it.
        /// </summary>
        /// <returns>The float readed from stream.</returns>
        public Single ReadFloat()
        {
            return m_MemoryReader.ReadSingle();
        }

        /// <summary>
        /// Reads an Int32 from the buffer returns it.
        /// </summary>
        /// <returns>The Int32 readed from stream.</returns>
        public Int32 ReadInt32()
        {
            return m_MemoryReader.ReadInt32();
        }

        /// <summary>
        /// Reads an Int64 from the buffer returns it.
        /// </summary>
        /// <returns>The Int64 readed from stream.</returns>
        public Int64 ReadInt64()
        {
            return m_MemoryReader.ReadInt64();
        }

        /// <summary>
        /// Reads an Int16 from the buffer returns it.
        /// </summary>
        /// <returns>The Int16 readed from stream.</returns>
        public Int16 ReadInt16()
        {
            return m_MemoryReader.ReadInt16();
        }

        /// <summary>
        /// reads a UInt64 from the buffer returns it.
        /// </summary>
        /// <returns>The UInt64 readed from stream.</returns>
        public UInt64 ReadUInt64()
        {
            return m_MemoryReader.ReadUInt64();
        }

        /// <summary>
        /// Reads a UInt32 from the buffer returns it.
        /// </summary>
        /// <returns>The UInt32 readed from stream.</returns>
        public UInt32 ReadUInt32()
        {
            return m_MemoryReader.ReadUInt32();
        }

        /// <summary>
        /// Reads a UInt16 from the buffer returns it.
        /// </summary>
        /// <returns>The UInt16 readed from stream.</returns>
        public UInt16 ReadUInt16()
        {
            return m_MemoryReader.ReadUInt16();
        }
        /// <summary>
        /// Reads a string from the buffer returns it.
        /// </summary>
        /// <param name="textEncoding">The encoding of the string.</param>
        /// <returns>The string readed from stream.</returns>
        public virtual string ReadString(Encoding textEncoding)
        {
            // Strings are read as an Int32 byte count followed by that many bytes, matching
            // BinaryBufferWriter.Write(string, Encoding). The length is not counted in characters.
            int nbBytesToRead = m_MemoryReader.ReadInt32();
            // A negative length makes ReadBytes throw. A length past the end gives a string made
            // from fewer bytes.
            return textEncoding.GetString(m_MemoryReader.ReadBytes(nbBytesToRead));
        }

        /// <summary>
        /// Reads a string in Unicode from the buffer returns it.
        /// </summary>
        /// <returns>The string readed from stream.</returns>
        public string ReadStringUnicode()
        {
            // Encoding.Unicode is little-endian UTF-16, so this method and ReadStringUTF16 read
            // the same format.
            return this.ReadString(Encoding.Unicode);
        }

        /// <summary>
        /// Reads a string in UTF16 from the buffer returns it.
        /// </summary>
        /// <returns>The string readed from stream.</returns>
        public string ReadStringUTF16()
        {
            return ReadStringUnicode();
        }

        /// <summary>
        /// Reads a string in UTF8 from the buffer returns it.
        /// </summary>
        /// <returns>The string readed from stream.</returns>
        public string ReadStringUTF8()
        {
            return this.ReadString(Encoding.UTF8);
        }

        /// <summary>
        /// Reads a string in extended ASCII from the buffer returns it.
        /// </summary>
        /// <returns>The string readed from stream.</returns>
        public string ReadStringExtendedASCII()
        {
            // Code page 437 must match WriteExtendedASCII. Strings written with another encoding
            // will decode to different text.
            return this.ReadString(Encoding.GetEncoding(437));
        }

        /// <summary>
        /// Closes memory and reader streams.
        /// </summary>
        public void Close()
        {
            // Close and Dispose both release the same objects. Calling Close and then Dispose is
            // allowed, because disposing a stream twice does nothing.
            m_Stream.Close();
            m_MemoryReader.Close();
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Dispose stream and memory reader
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);  
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Streams
        /// </summary>
        protected BinaryReader m_MemoryReader;
        MemoryStream m_Stream;
        bool m_Disposed;

        /// <summary>
        /// Managed members are released only on an explicit Dispose. The finalizer path leaves them
        /// to their own finalization.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if(!m_Disposed)
            {    
                if(disposing)
                {
                    m_Stream.Dispose();
                    m_MemoryReader.Dispose();
                }
            } 
            m_Disposed = true;
        }

        /// <summary>
        /// Destuctor
        /// </summary>
        ~BinaryBufferReader()
        {
            Dispose(false);
        }
        #endregion
    }
   
}
