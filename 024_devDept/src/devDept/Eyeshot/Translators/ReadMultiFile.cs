using devDept.Serialization;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Reads one file of a set of files of the library's own format, with the serializer the set
	/// is written with, and adds what it read to a document.
	/// </summary>
	public class ReadMultiFile : ReadFile
	{
		/// <summary>
		/// A reader of <paramref name="fileName"/> with <paramref name="fileSerializer"/>.
		/// </summary>
		/// <param name="fileName">The file read.</param>
		/// <param name="fileSerializer">The serializer of the set of files.</param>
		/// <param name="async">Whether the reader runs on the workspace's work manager; the callers run it at once.</param>
		public ReadMultiFile(string fileName, FileSerializer fileSerializer, bool async)
			: base(fileName, async, contentType.GeometryAndTessellation)
		{
			FileSerializer = fileSerializer;
		}

		/// <summary>
		/// Gets the serializer the file is read with.
		/// </summary>
		public FileSerializer FileSerializer { get; private set; }

		/// <summary>
		/// Adds the entities read to the document.
		/// </summary>
		public void AddTo(Document document, RegenOptions ro = null)
		{
			if (Entities != null)
				document.Entities.AddRange(Entities);
		}
	}
}
