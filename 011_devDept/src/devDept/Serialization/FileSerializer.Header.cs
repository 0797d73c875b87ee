using System;
using System.Drawing;
using System.IO;

namespace devDept.Serialization
{
	public abstract partial class FileSerializer
	{
		/// <summary>
		/// Gets the header of the file last read, which carries its thumbnail; null until a header is read.
		/// </summary>
		public Header FileHeader { get; private set; }

		/// <summary>
		/// Gets the messages of the last read or write.
		/// </summary>
		public string Log { get; protected set; }

		/// <summary>
		/// Reads the header at the start of <paramref name="stream"/>, leaving the stream at the content.
		/// </summary>
		public void ReadHeader(Stream stream)
		{
			throw new NotSupportedException("The header of the library's own file format is not part of this code base.");
		}

		/// <summary>
		/// Writes <paramref name="header"/> at the start of <paramref name="stream"/>.
		/// </summary>
		public void WriteHeader(Stream stream, Header header)
		{
			throw new NotSupportedException("The header of the library's own file format is not part of this code base.");
		}

		/// <summary>
		/// The header of a file: its thumbnail.
		/// </summary>
		public sealed class Header
		{
			public Bitmap Thumbnail { get; private set; }

			public void SetThumbnail(Bitmap thumbnail)
			{
				Thumbnail = thumbnail;
			}
		}
	}
}
