/*
 * Process-wide singleton that records snapshots of a ContourData mesh as text steps. Open starts a
 * temporary file. Each Log call appends a step with vertices, contours, cells and each cell's
 * neighbours. Close writes a gzip file at the open name plus a suffix, holding a header line with
 * the step count followed by the temporary text, then deletes the temporary file. The writer,
 * counter and last-seen vertex ids are shared across calls, so only one log can be open at a time.
 */
#nullable enable
internal sealed class ModelLogger
{
	/// <summary>
	/// The invariant culture makes coordinates use a period as the decimal separator whatever the
	/// machine's locale is.
	/// </summary>
	private static System.Globalization.NumberFormatInfo numberFormat;

	private int counter;

	private string baseName;

	private System.IO.StreamWriter writer;
	private string tempFile;
	private int[] lastPointIds;
	private int lastCellCount;

	private static readonly ModelLogger instance;

	static ModelLogger() {
		numberFormat = System.Globalization.CultureInfo.InvariantCulture.NumberFormat;
		instance = new ModelLogger();
	}

	private ModelLogger() {
	}

	public static ModelLogger GetInstance() {
		return instance;
	}

	/// <summary>
	/// counter and baseName are reset before the open-writer check. Open throws if a log is already
	/// open, and Log needs Open first because writer stays null until then.
	/// </summary>
	public void Open(string name) {
		counter = 0;
		baseName = name;

		if (writer != null) {
			throw (new System.Exception(StringResources.GetString(923151637)));
		}

		tempFile = System.IO.Path.GetTempFileName();
		writer = new System.IO.StreamWriter(tempFile);
	}

	public void Log(ContourData model, bool skipUnchanged) {
		WriteStep(model, skipUnchanged);
		lastCellCount = model.Cells.Count;
	}

	public void Close() {
		Close(baseName + StringResources.GetString(923151580));
	}

	/// <summary>
	/// Does nothing if no log is open. The header text is written before the temporary file's
	/// bytes, so the step count leads the compressed output.
	/// </summary>
	private void Close(string path) {
		if (writer != null) {
			writer.Flush();
			writer.Dispose();
			writer = null;

			string text = StringResources.GetString(923151568) + counter.ToString() + System.Environment.NewLine;

			using (System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Create)) {
				using (System.IO.Compression.GZipStream gZipStream = new System.IO.Compression.GZipStream(fileStream, System.IO.Compression.CompressionMode.Compress, false)) {
					var bytes = System.Text.Encoding.UTF8.GetBytes(text);

					gZipStream.Write(bytes, 0, bytes.Length);

					bytes = System.IO.File.ReadAllBytes(tempFile);

					gZipStream.Write(bytes, 0, bytes.Length);
				}
			}

			System.IO.File.Delete(tempFile);
		}
	}

	private void WriteDocument(IDocumentModel document) {
		writer.WriteLine(StringResources.GetString(923151558), counter++);
	}

	private void WriteStep(ContourData model, bool skipUnchanged) {
		// lastCellCount starts at 0 and is set by Log. With skipUnchanged, a model whose cell
		// count matches the previous step writes nothing, and so does a first empty model.
		if ((lastCellCount == model.Cells.Count) & skipUnchanged) {
			return;
		}

		writer.WriteLine(StringResources.GetString(923151545), counter++);

		// Vertex lines are written only when the id sequence differs from the stored one;
		// otherwise a single marker line is written instead.
		if (PointsChanged(model)) {
			StorePointIds(model);
			writer.WriteLine(StringResources.GetString(923151532), model.Vertices.Count);

			foreach (TaggedPlanePoint current in model.Vertices.Values) {
				writer.WriteLine(StringResources.GetString(923151522), current.Id, current.X.ToString(numberFormat), current.Y.ToString(numberFormat), current.Group);
			}
		} else {
			writer.WriteLine(StringResources.GetString(923162260));
		}

		writer.WriteLine(StringResources.GetString(923151532), model.Contours.Count);

		Edge3 twin = default(Edge3);

		{
			TaggedPlanePoint first;
			TaggedPlanePoint second;
			CursorState cursor = default(CursorState);
			cursor.Side = 0;

			foreach (Contour2 contour in model.Contours.Values) {
				// Only contours with a positive hashValue get a line.
				if (contour.hashValue > 0) {
					cursor.Edge = contour;
					first = cursor.GetFaceVertex();
					second = cursor.GetOppositeFaceVertex();
					writer.WriteLine(StringResources.GetString(923151522), cursor.Edge.hashValue, first.Id, second.Id, cursor.Edge.recordCount);
				}
			}
		}

		writer.WriteLine(StringResources.GetString(923151532), model.Cells.Count);

		Edge3 edge = default(Edge3);

		foreach (GraphNode2 cell in model.Cells) {
			edge.Cell = cell;
			TaggedPlanePoint next = edge.GetNextVertex();
			TaggedPlanePoint previous = edge.GetPreviousVertex();
			TaggedPlanePoint vertex = edge.GetVertex();

			// Missing neighbour vertices are written as -1.
			int nextId = (next == null) ? -1 : next.Id;
			int previousId = (previous == null) ? -1 : previous.Id;
			int vertexId = (vertex == null) ? -1 : vertex.Id;
			writer.Write(StringResources.GetString(923151522), edge.Cell.Id, nextId, previousId, vertexId);
			// Setting Edge to 1, then 2, then 0 before each MoveToTwin reads the cell across each
			// edge, and the ids are written in that order.
			edge.Edge = 1;
			edge.MoveToTwin(ref twin);
			int neighbor1 = twin.Cell.Id;
			edge.Edge = 2;
			edge.MoveToTwin(ref twin);
			int neighbor2 = twin.Cell.Id;
			edge.Edge = 0;
			edge.MoveToTwin(ref twin);
			int neighbor0 = twin.Cell.Id;
			writer.WriteLine(StringResources.GetString(923151500), neighbor1, neighbor2, neighbor0);
		}
	}

	private bool PointsChanged(ContourData model) {
		if ((lastPointIds == null) || (model.Vertices.Values.Count != lastPointIds.Length)) {
			return true;
		}

		int index = 0;

		foreach (TaggedPlanePoint current in model.Vertices.Values) {
			if (current.Id != lastPointIds[index++]) {
				return true;
			}
		}

		return false;
	}

	private void StorePointIds(ContourData model) {
		if ((lastPointIds == null) || (model.Vertices.Values.Count != lastPointIds.Length)) {
			lastPointIds = new int[model.Vertices.Values.Count];
		}

		int index = 0;

		foreach (var point in model.Vertices.Values) {
			lastPointIds[index++] = point.Id;
		}
	}
}
