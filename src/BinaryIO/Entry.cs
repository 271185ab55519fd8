/*
 * Wraps a byte array as an entry; a null array counts as size 0.
 */
namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
	internal class Entry : IEntry
	{
		public Entry(byte[] entryContent)
		{
			Content = entryContent;
		}

		public int ContentSize
		{
			get
			{
				if (Content != null)
				{
					return Content.Length;
				}
				return 0;
			}
		}

		public byte[] Content { get; set; }
	}
}
