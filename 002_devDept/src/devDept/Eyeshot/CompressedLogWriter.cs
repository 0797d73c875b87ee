/*
 * CompressedLogWriter is a process-wide singleton that logs numbered text snapshots of a GlyphMap
 * and then packs them into one gzip file. Calls must run in order: Open, then any number of
 * WriteSnapshot calls, then Close. While the writer is open, the log body goes to a temp file.
 * Close prepends a header holding the final counter and compresses everything to the base path
 * plus a suffix. The counter, the cached shape ids and the last node count are shared by all
 * snapshots. Each snapshot writes only what changed since the previous one.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace devDept.Eyeshot
{
	#pragma warning disable 1591

	internal sealed class CompressedLogWriter
	{
		#region Constructors

		/// <summary>
		/// The private constructor means the only instance is the one created by the static
		/// constructor and returned by GetInstance.
		/// </summary>
		private CompressedLogWriter() {}

		public static CompressedLogWriter GetInstance()
		{
			return CompressedLogWriter.instance;
		}

		static CompressedLogWriter()
		{
			// Invariant number formatting makes the floats in the log use the same decimal
			// separator whatever the machine culture is.
			CompressedLogWriter.numberFormat = CultureInfo.InvariantCulture.NumberFormat;
			CompressedLogWriter.instance = new CompressedLogWriter();
		}

		#endregion

		#region Methods

		public void Open(string path)
		{
			// The counter and base path are assigned before the open-writer check. A second Open
			// then throws, and the log stays open until Close sets the writer back to null.
			this.counter = 0;
			this.basePath = path;

			if (this.writer != null)
			{
				throw new Exception(StringTable.plg(-908869015));
			}

			this.tempPath = Path.GetTempFileName();
			this.writer = new StreamWriter(this.tempPath);
		}

		public void WriteSnapshot(GlyphMap map, bool skipUnchanged)
		{
			this.WriteSnapshotCore(map, skipUnchanged);
			// The node count recorded here is read on the next call by WriteSnapshotCore, which
			// compares it with pyh.Count to decide whether to skip.
			this.lastNodeCount = map.__n7c63841ba29f9e9ac8c93fd7().Count;
		}

		public void Close()
		{
			this.Close(this.basePath + StringTable.plg(-908868942));
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// This does nothing unless a log is open. The writer is flushed and disposed before the
		/// temp file is read, so all of its text is on disk. The header carries the counter; for
		/// example, three snapshots give 3. The temp file is deleted only after the gzip stream has
		/// been closed.
		/// </summary>
		private void Close(string path)
		{
			if (writer != null)
			{
				writer.Flush();
				writer.Dispose();
				writer = null;

				var header = StringTable.plg(-908868954) + counter + Environment.NewLine;

				using (FileStream fileStream = new FileStream(path, FileMode.Create))
				using (GZipStream zip = new GZipStream(fileStream, CompressionMode.Compress))
				{
					var bytes = Encoding.UTF8.GetBytes(header);
					zip.Write(bytes, 0, bytes.Length);
					bytes = File.ReadAllBytes(tempPath);
					zip.Write(bytes, 0, bytes.Length);
				}
				File.Delete(tempPath);
			}
		}

		private void WriteGroup(IEntityGroup group)
		{
			// Group markers and snapshot markers share one counter, so their numbers run on from
			// each other.
			writer.WriteLine(StringTable.plg(-908868968), counter++);
		}

		private void WriteSnapshotCore(GlyphMap map, bool skipUnchanged)
		{
			// Skipping only needs the caller's flag and an equal node count. Because lastNodeCount
			// starts at 0, an empty pyh is skipped even on the first call.
			if (lastNodeCount == map.pyh.Count && skipUnchanged)
			{
				return;
			}

			writer.WriteLine(StringTable.plg(-908868979), counter++);


			// A snapshot whose shape ids match the previous one writes a single marker line
			// instead of repeating the whole shape list.
			if (HaveShapesChanged(map))
			{
				// The ids are stored before the list is written, so the next snapshot compares
				// against this one.
				StoreShapeIds(map);

				writer.WriteLine(StringTable.plg(-908868990), map.pyj.Count);
				foreach (ShapeElement item in map.pyj.Values)
				{
					writer.WriteLine(StringTable.plg(-908868876), item.pny, item.tnl.ToString(numberFormat), item.tnm.ToString(numberFormat), item.tnn);
				}
			}
			else
			{
				writer.WriteLine(StringTable.plg(-908977921));
			}

			// The count line gives pyi.Count, but owners with aaop of zero or less are skipped, so
			// fewer lines than that may follow.
			writer.WriteLine(StringTable.plg(-908868990), map.pyi.Count);
			{
				TreeEntry entry = default(TreeEntry);
				entry.wfo = 0;
				foreach (TreeOwner2 owner in map.pyi.Values)
				{
					if (owner.aaop <= 0)
					{
						continue;
					}

					entry.wfn = owner;
					ShapeElement start = entry.wft();
					ShapeElement end = entry.wfu();
					writer.WriteLine(StringTable.plg(-908868876), entry.wfn.aaop, start.pny, end.pny, entry.wfn.aaot);
				}
			}

			{
				TreeCursor cursor = default(TreeCursor);
				TreeCursor child = default(TreeCursor);
				cursor.index = 0;
				writer.WriteLine(StringTable.plg(-908868990), map.pyh.Count);
				foreach (TreeNode node in map.pyh.Values)
				{
					cursor.node = node;

					ShapeElement next = cursor.GetNextValue();
					ShapeElement previous = cursor.GetPreviousValue();
					ShapeElement current = cursor.GetValue();

					// A missing neighbour or value is written as -1.
					int nextId = next == null ? -1 : next.pny;
					int previousId = previous == null ? -1 : previous.pny;
					int currentId = current == null ? -1 : current.pny;

					// This uses Write rather than WriteLine so the three child ids end up on the
					// same line.
					writer.Write(StringTable.plg(-908868876), cursor.node.qcq, nextId, previousId, currentId);

					cursor.index = 1;
					cursor.MoveToChild(ref child);
					int firstChild = child.node.qcq;
					cursor.index = 2;
					cursor.MoveToChild(ref child);
					int secondChild = child.node.qcq;
					// Children are read at indexes 1, 2 and then 0. Ending on index 0 matters
					// because the next node's value lookups run with index 0.
					cursor.index = 0;
					cursor.MoveToChild(ref child);
					int thirdChild = child.node.qcq;

					writer.WriteLine(StringTable.plg(-908868894), firstChild, secondChild, thirdChild);
				}
			}
		}

		/// <summary>
		/// The result is true on the first call (no cached ids), when the count differs, or at the
		/// first tnk that differs in enumeration order. Otherwise it is false.
		/// </summary>
		private bool HaveShapesChanged(GlyphMap map)
		{
			if (shapeIds == null || map.__n55faebd5b6bb000f15b7178d().Count != shapeIds.Length)
			{
				return true;
			}

			int index = 0;
			foreach (ShapeElement item in map.__n55faebd5b6bb000f15b7178d())
			{
				if (item.tnk != shapeIds[index++])
				{
					return true;
				}
			}

			return false;
		}

		private void StoreShapeIds(GlyphMap map)
		{
			// The array is reallocated only when the size changes; otherwise it is overwritten in
			// place.
			if (shapeIds == null || map.__n55faebd5b6bb000f15b7178d().Count != shapeIds.Length)
			{
				shapeIds = new int[map.__n55faebd5b6bb000f15b7178d().Count];
			}

			int index = 0;
			foreach (ShapeElement item in map.__n55faebd5b6bb000f15b7178d())
			{
				shapeIds[index++] = item.tnk;
			}
		}
		#endregion

		#region Fields
		private static readonly CompressedLogWriter instance;
		private int counter;
		private string basePath;
		private StreamWriter writer;
		private string tempPath;
		private int[] shapeIds;
		private int lastNodeCount;
		private static NumberFormatInfo numberFormat;
		#endregion
	}

	#pragma warning restore 1591
}
