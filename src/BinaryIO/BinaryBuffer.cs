/*
 * Wraps a byte array and hands the same array back through GetBuffer.
 */
namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
	public class BinaryBuffer
	{
		#region Construction

		public BinaryBuffer(byte[] buffer)
		{
			m_Buffer = buffer;
		}

		/// <summary>
		/// Both instances refer to the same array; no bytes are copied.
		/// </summary>
		public BinaryBuffer(BinaryBuffer buffer)
		{
			m_Buffer = buffer.GetBuffer();
		}

		#endregion
		#region Implementation

		public byte[] GetBuffer()
		{
			return m_Buffer;
		}

		#endregion
		#region Member

		private byte[] m_Buffer;

		#endregion
	}
}
