/*
 * StreamMerger offers several overloads that all turn their inputs (paths, streams or byte arrays)
 * into DocumentReaders and hand them to one private Merge. That Merge writes pages to a single
 * output in reader order. A null page list for a document, or a missing entry because the list is
 * shorter than the readers, means every page of that document.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace devDept.Eyeshot
{
	#pragma warning disable 1591

	internal static class StreamMerger
	{
		#region Fields

		private static readonly ILogger logger = new SilentLogger();
		private static readonly IEntityQueries entityQueries = bia.tde;

		#endregion

		#region Methods

		public static byte[] Merge(string firstPath, string secondPath, IReadOnlyList<int>? firstPages, IReadOnlyList<int>? secondPages)
		{
			// The bytes are copied out with ToArray before the using declaration disposes the
			// memory stream.
			using var stream = new MemoryStream();
			Merge(firstPath, secondPath, stream, firstPages, secondPages);
			return stream.ToArray();
		}

		public static void Merge(string firstPath, string secondPath, Stream outputStream, IReadOnlyList<int>? firstPages, IReadOnlyList<int>? secondPages)
		{
			if (firstPath == null) throw new ArgumentNullException(StringTable.plg(-909064524));
			if (secondPath == null) throw new ArgumentNullException(StringTable.plg(-909064529));

			// Both files stay open until the merge finishes and are closed when the method
			// returns.
			using var first = File.OpenRead(firstPath);
			using var second = File.OpenRead(secondPath);
			var streams = new[] { first, second };
			var pages = new[] { firstPages, secondPages };
			Merge(streams, outputStream, pages);
		}

		public static byte[] Merge(string[] filePaths)
		{
			using var stream = new MemoryStream();
			Merge(stream, filePaths);
			return stream.ToArray();
		}

		public static void Merge(Stream outputStream, string[] filePaths)
		{
			// Streams opened before a failure are still disposed by the finally block. A null path
			// throws with its index in the message.
			var streams = new List<Stream>(filePaths.Length);
			try
			{
				for (int index = 0; index < filePaths.Length; index++)
				{
					string path = filePaths[index] ?? throw new ArgumentNullException(StringTable.plg(-909064542), string.Format(StringTable.plg(-909064555), index));
					streams.Add(File.OpenRead(path));
				}

				// No page lists are passed, so every page of every file is merged.
				Merge(streams, outputStream, null);
			}
			finally
			{
				foreach (Stream stream in streams)
				{
					stream.Dispose();
				}
			}
		}

		public static byte[]? Merge(IReadOnlyList<byte[]>? documents, IReadOnlyList<IReadOnlyList<int>?>? pages)
		{
			if (documents == null) throw new ArgumentNullException(StringTable.plg(-909064457));

			using var stream = new MemoryStream();
			// ToArray opens every reader before merging starts.
			var readers = documents.Select(bytes => DocumentReader.OpenBytes(bytes, null)).ToArray();
			Merge(readers, stream, pages);
			return stream.ToArray();
		}

		public static void Merge(IReadOnlyList<Stream>? streams, Stream? outputStream, IReadOnlyList<IReadOnlyList<int>?>? pages)
		{
			if (streams == null) throw new ArgumentNullException(StringTable.plg(-909064470));
			if (outputStream == null) throw new ArgumentNullException(StringTable.plg(-909064483));

			var readers = streams.Select(stream => DocumentReader.OpenStream(stream, null)).ToArray();
			Merge(readers, outputStream, pages);
		}

		#endregion

		#region Private Methods

		private static void Merge(IReadOnlyList<DocumentReader> readers, Stream outputStream, IReadOnlyList<IReadOnlyList<int>?>? pages)
		{
			// The output is created with the largest scale found among the inputs.
			var scale = readers.Select(reader => reader.GetScale()).Max();
			using var writer = new aym(outputStream, false, axv.lgg, scale);
			int _Count = readers.Count;

			foreach (int index in Enumerable.Range(0, _Count))
			{
				DocumentReader reader = readers[index];
				IReadOnlyList<int>? selectedPages = null;
                // A missing or null entry leaves selectedPages null, which selects all pages.
                if (pages != null && index < pages.Count) selectedPages = pages[index];

                if (selectedPages == null)
				{
					// take all pages
					for (int page = 1; page <= reader.GetPageCount(); page++)
					{
						writer.puy(reader, page);
					}
				}
				else
				{
					// Listed pages are passed as given, so their order and any repeats come from
					// the caller.
					foreach (int page in selectedPages)
					{
						writer.puy(reader, page);
					}
				}
			}
		}

		#endregion
	}

	#pragma warning restore 1591
}
