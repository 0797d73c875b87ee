using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Writes STL files. Binary+Ascii.
	/// </summary>
	public class WriteSTL : WriteFileAsync
	{
		/// <summary>
		/// Chosen once in the constructor. It selects the ASCII or the binary path in DoWork and
		/// never changes afterwards.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly bool ascii;

		#region Constructors

		/// <summary>
		/// Creates an instance of the WriteSTL class.
		/// </summary>
		/// <param name="workspace">An IWorkspace or a class derived from it that holds a reference to an input Document.</param>
		/// <param name="filePath">The full path of the output file.</param>
		/// <param name="ascii">True to write an ASCII file, False to write a binary file.</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		public WriteSTL(IWorkspace workspace, string filePath, bool ascii = false, bool selectedOnly = false) :
			this(workspace.Document, filePath, ascii, selectedOnly)
		{ }

		/// <summary>
		/// Creates an instance of the WriteSTL class.
		/// </summary>
		/// <param name="document">Document</param>
		/// <param name="filePath">The full path of the output file.</param>
		/// <param name="ascii">True to write an ASCII file, False to write a binary file.</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		public WriteSTL(Document document, string filePath, bool ascii = false, bool selectedOnly = false) :
			this(new WriteParams(document, selectedOnly, false), filePath, ascii)
		{ }

		/// <summary>
		/// Creates an instance of the WriteSTL class.
		/// </summary>
		/// <param name="workspace">An IWorkspace or a class derived from it that holds a reference to an input Document.</param>
		/// <param name="stream">The output stream.</param>
		/// <param name="ascii">True to write an ASCII file, False to write a binary file.</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		public WriteSTL(IWorkspace workspace, Stream stream, bool ascii = false, bool selectedOnly = false) :
			this(workspace.Document, stream, ascii, selectedOnly)
		{ }

		/// <summary>
		/// Creates an instance of the WriteSTL class.
		/// </summary>
		/// <param name="document">Document</param>
		/// <param name="stream">The output stream.</param>
		/// <param name="ascii">True to write an ASCII file, False to write a binary file.</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		public WriteSTL(Document document, Stream stream, bool ascii = false, bool selectedOnly = false) :
			this(new WriteParams(document, selectedOnly, false), stream, ascii)
		{ }

		/// <summary>
		/// Creates an instance of the WriteSTL class.
		/// </summary>
		/// <param name="workspace">An IWorkspace or a class derived from it that holds a reference to an input Document.</param>
		/// <param name="filePath">The full path of the output file.</param>
		/// <param name="deviation">The faceting deviation (lower values increase the number of facets).</param>
		/// <param name="ascii">True to write an ASCII file, False to write a binary file.</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		public WriteSTL(IWorkspace workspace, string filePath, double deviation, bool ascii = false, bool selectedOnly = false) :
			this(workspace.Document, filePath, deviation, ascii, selectedOnly)
		{ }

		/// <summary>
		/// Creates an instance of the WriteSTL class.
		/// </summary>
		/// <param name="document">Document</param>
		/// <param name="filePath">The full path of the output file.</param>
		/// <param name="deviation">The faceting deviation (lower values increase the number of facets).</param>
		/// <param name="ascii">True to write an ASCII file, False to write a binary file.</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		public WriteSTL(Document document, string filePath, double deviation, bool ascii = false, bool selectedOnly = false) :
			this(new WriteParams(document, selectedOnly, false), filePath, deviation, ascii)
		{ }

		/// <summary>
		/// Creates an instance of the WriteSTL class.
		/// </summary>
		/// <param name="workspace">An IWorkspace or a class derived from it that holds a reference to an input Document.</param>
		/// <param name="stream">The output stream.</param>
		/// <param name="deviation">The faceting deviation (lower values increase the number of facets).</param>
		/// <param name="ascii">True to write an ASCII file, False to write a binary file.</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		public WriteSTL(IWorkspace workspace, Stream stream, double deviation, bool ascii = false, bool selectedOnly = false) :
			this(workspace.Document, stream, deviation, ascii, selectedOnly)
		{ }

		/// <summary>
		/// Creates an instance of the WriteSTL class.
		/// </summary>
		/// <param name="document">Document</param>
		/// <param name="stream">The output stream.</param>
		/// <param name="deviation">The faceting deviation (lower values increase the number of facets).</param>
		/// <param name="ascii">True to write an ASCII file, False to write a binary file.</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		public WriteSTL(Document document, Stream stream, double deviation, bool ascii = false, bool selectedOnly = false) :
			this(new WriteParams(document, selectedOnly, false), stream, deviation, ascii)
		{ }

		/// <summary>
		/// Creates an instance of the WriteSTL class.
		/// </summary>
		/// <param name="writeParams">Parameters such units type and block/layer/entity list.</param>
		/// <param name="filePath">The full path of the output file.</param>
		/// <param name="ascii">True to write an ASCII file, False to write a binary file.</param>
		public WriteSTL(WriteParams writeParams, string filePath, bool ascii = false) :
			base(writeParams, filePath)
		{
			// Deviation is not set here, so the base value is used for faceting.
			this.ascii = ascii;
			Initialize();
		}

		/// <summary>
		/// Creates an instance of the WriteSTL class.
		/// </summary>
		/// <param name="writeParams">Parameters such units type and block/layer/entity list.</param>
		/// <param name="stream">The output stream.</param>
		/// <param name="ascii">True to write an ASCII file, False to write a binary file.</param>
		public WriteSTL(WriteParams writeParams, Stream stream, bool ascii = false) :
			base(writeParams, stream)
		{
			// Stream counterpart of the constructor above, with the same defaults.
			this.ascii = ascii;
			Initialize();
		}

		/// <summary>
		/// Creates an instance of the WriteSTL class.
		/// </summary>
		/// <param name="writeParams">Parameters such units type and block/layer/entity list.</param>
		/// <param name="filePath">The full path of the output file.</param>
		/// <param name="deviation">The faceting deviation (lower values increase the number of facets).</param>
		/// <param name="ascii">True to write an ASCII file, False to write a binary file.</param>
		public WriteSTL(WriteParams writeParams, string filePath, double deviation, bool ascii = false) :
			base(writeParams, filePath)
		{
			// Deviation controls faceting, and lower values produce more triangles. It is set
			// before Initialize so that initialization sees the value.
			Deviation = deviation;
			this.ascii = ascii;
			Initialize();
		}

		/// <summary>
		/// Creates an instance of the WriteSTL class.
		/// </summary>
		/// <param name="writeParams">Parameters such units type and block/layer/entity list.</param>
		/// <param name="stream">The output stream.</param>
		/// <param name="deviation">The faceting deviation (lower values increase the number of facets).</param>
		/// <param name="ascii">True to write an ASCII file, False to write a binary file.</param>
		public WriteSTL(WriteParams writeParams, Stream stream, double deviation, bool ascii = false) :
			base(writeParams, stream)
		{
			// Same ordering as the file-path version: Deviation is set before Initialize.
			Deviation = deviation;
			this.ascii = ascii;
			Initialize();
		}

		/// <summary>
		/// [Obsolete] Use the constructor that accepts the WriteParams instead.
		/// </summary>
		/// <param name="entList">Entities to save.</param>
		/// <param name="layerList">Layers referenced from entities in entList.</param>
		/// <param name="blockDict">Blocks referenced from entities in entList.</param>
		/// <param name="filePath">The full path of the output file.</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string filePath, bool selectedOnly = false) :
			base(entList, layerList, blockDict, filePath)
		{
			// The obsolete constructors skip Initialize and keep the default ascii value, which is
			// false, so they write binary files.
			this.selectedOnly = selectedOnly;
		}

		/// <summary>
		/// [Obsolete] Use the constructor that accepts the WriteParams instead.
		/// </summary>
		/// <param name="entList">Entities to save.</param>
		/// <param name="layerList">Layers referenced from entities in entList.</param>
		/// <param name="blockDict">Blocks referenced from entities in entList.</param>
		/// <param name="stream">The output stream.</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, Stream stream, bool selectedOnly = false) :
			base(entList, layerList, blockDict, stream)
		{
			// Stream counterpart; it also produces binary output with the default deviation.
			this.selectedOnly = selectedOnly;
		}

		/// <summary>
		/// [Obsolete] Use the constructor that accepts the WriteParams instead.
		/// </summary>
		/// <param name="entList">Entities to save.</param>
		/// <param name="layerList">Layers referenced from entities in entList.</param>
		/// <param name="blockDict">Blocks referenced from entities in entList.</param>
		/// <param name="filePath">The full path of the output file.</param>
		/// <param name="deviation">The faceting deviation (lower values increase the number of facets).</param>
		/// <param name="ascii">True to write an ASCII file, False to write a binary file.</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string filePath, double deviation, bool ascii = false, bool selectedOnly = false) :
			base(entList, layerList, blockDict, filePath)
		{
			// These constructors set deviation and format directly, with no Initialize call.
			this.selectedOnly = selectedOnly;
			Deviation = deviation;
			this.ascii = ascii;
		}

		/// <summary>
		/// [Obsolete] Use the constructor that accepts the WriteParams instead.
		/// </summary>
		/// <param name="entList">Entities to save.</param>
		/// <param name="layerList">Layers referenced from entities in entList.</param>
		/// <param name="blockDict">Blocks referenced from entities in entList.</param>
		/// <param name="stream">The output stream.</param>
		/// <param name="deviation">The faceting deviation (lower values increase the number of facets).</param>
		/// <param name="ascii">True to write an ASCII file, False to write a binary file.</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, Stream stream, double deviation, bool ascii = false, bool selectedOnly = false) :
			base(entList, layerList, blockDict, stream)
		{
			// Stream counterpart of the constructor above.
			this.selectedOnly = selectedOnly;
			Deviation = deviation;
			this.ascii = ascii;
		}

		#endregion Constructors

		/// <summary>
		/// Supported linear units to use in WriteSTL.
		/// </summary>
		public static supportedLinearUnitsType SupportedLinearUnitsType
		{ get { return supportedLinearUnitsType.Unitless; } }

		/// <summary>
		/// Gets data to writes in STL format.
		/// </summary>
		/// <param name="worker">A reference to a backgroundworker for asyncronous operation.</param>
		/// <param name="doWorkEventArgs">A reference to a doWorkEventArgs for asyncronous operation.</param>
        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{ EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "/&K-<a2Z)U", new object[] { true }); try {
			// Every exception from either path is logged and rethrown as EyeshotException, and the
			// stream is closed in all cases.
			if (ascii)
				DoWork_Ascii(worker, doWorkEventArgs);
			else
				DoWork_Binary(worker, doWorkEventArgs);

			// Cancellation inside the path methods returns normally, so progress is still pushed
			// to 100 afterwards.
			UpdateProgressTo100(ComposingText, worker);
		} catch (Exception ex)
		{string message;message = ex.Message;log.AppendLine(message);throw new EyeshotException(message, ex);}finally {CloseStream();}}

		/// <summary>
		/// Writes each visible entity's triangles straight to the text writer, with no buffering of
		/// the whole model.
		/// </summary>
		void DoWork_Ascii(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			// When a Stream was supplied it is used; otherwise the file is created or truncated.
			// Output is ASCII-encoded.
			TextWriter textWriter = new StreamWriter(Stream ?? File.Open(FilePath, FileMode.Create, FileAccess.Write), Encoding.ASCII);
			SetWriter(textWriter);
			int cont = 0;

			// Entities hidden by IsVisible are skipped, but they still count toward progress.
			var visibleEntities = GetEntities();

			int countEntities = visibleEntities.Count;
			for (int j = 0; j < countEntities; j++)
			{
				var item = visibleEntities[j];
				if (IsVisible(item, out _))
				{
					// cont is passed and incremented here and again for progress, so it advances
					// by two for each visible entity.
					item.WriteTriangles(textWriter, cont++, Deviation, Angle, blocks);
				}

				// Returning on cancel leaves a partial file, which is then closed by DoWork's
				// finally block.
				if (!UpdateProgressAndCheckCancelled(++cont, countEntities, ComposingText, worker, doWorkEventArgs))
					return;
			}

			UpdateProgressTo100(ComposingText, worker);
		}

		/// <summary>
		/// Gathers every triangle first, because the binary header must hold the facet count before
		/// any facet is written.
		/// </summary>
		void DoWork_Binary(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			int i;
			double[,] points;
			// Unlike the ASCII path, the file is opened with FileMode.Create and default access.
			BinaryWriter binaryWriter = new BinaryWriter(Stream ?? File.Open(FilePath, FileMode.Create));
			SetWriter(binaryWriter);

			var visibleEntities = GetEntities();

			int countEntities = visibleEntities.Count;
			var arrayList = new List<double[,]>();
			int totalLength = 0;
			for (i = 0; i < countEntities; i++)
			{
				var item = visibleEntities[i];
				if (IsVisible(item, out _))
				{
					// Each row holds one triangle: three vertices of x, y and z, for 9 doubles per
					// row.
					points = item.BuildTriangleCoordinates(Deviation, Angle, blocks);
					arrayList.Add(points);
					// Counts rows, that is triangles, not elements. Example: arrays of 2 and 3
					// triangles give 5.
					totalLength += points.GetLength(0);
				}

				if (!UpdateProgressAndCheckCancelled(i, countEntities, ComposingEntitiesText, worker, doWorkEventArgs))
					return;
			}

			UpdateProgressTo100(ComposingEntitiesText, worker);

			// Creates the total points array out of all the entities...
			points = new double[totalLength, 9];

			// Array.Copy treats 2D arrays as flat, so the offset counts elements. Example: after a
			// 2-triangle array the offset is 18, which is the start of row 2.
			int actualOffset = 0;
			foreach (double[,] arr in arrayList)
			{
				System.Array.Copy(arr, 0, points, actualOffset, arr.Length);
				actualOffset += arr.Length;
			}

			// n is the number of triangles. It is written as a 4-byte int after the header.
			var n = points.GetLength(0);

			var desc = "Binary STL file created with devDept Eyeshot (http://www.eyeshot.com).".PadRight(80).ToCharArray();

			// Header (80 bytes).
			binaryWriter.Write(desc);
			// 4 byte integer with the number of facets
			binaryWriter.Write(n);

			// The points are reused for every facet to avoid allocating a new one each time.
			var p1 = Point3D.Origin;
			var p2 = Point3D.Origin;
			var p3 = Point3D.Origin;
			for (i = 0; i < n; i++)
			{
				// 3 4-byte float for normal direction (5 17 29)
				// 3 x 3 4-byte float for vertex coordinates (33 45 57 69 81 93 105 117 129)

				p1.X = points[i, 0];
				// The vertex order is kept as in the source rows, and it also determines the
				// normal's direction.
				p1.Y = points[i, 1];
				p1.Z = points[i, 2];

				p2.X = points[i, 3];
				p2.Y = points[i, 4];
				p2.Z = points[i, 5];

				p3.X = points[i, 6];
				p3.Y = points[i, 7];
				p3.Z = points[i, 8];

				// This vector is built from the three points and written as the facet normal.
				var v = new Vector3D(p1, p2, p3);
				// A degenerate triangle gives a zero vector. The normal falls back to +X so that a
				// valid direction is always written.
				if (v.IsZero)
				{
					v.X = 1;
					v.Y = 0;
					v.Z = 0;
				}

				// Each facet record is 50 bytes: 12 floats of 4 bytes each, followed by a 2-byte
				// attribute.
				v.WriteAsFloat(binaryWriter);
				p1.WriteAsFloat(binaryWriter);
				p2.WriteAsFloat(binaryWriter);
				p3.WriteAsFloat(binaryWriter);

				// 2 byte integer attribute
				binaryWriter.Write((short)(0));

				// On cancel the loop stops, but the header still states n facets, so the file is
				// shorter than declared.
				if (!UpdateProgressAndCheckCancelled(i, n, WritingText, worker, doWorkEventArgs))
					break;
			}

			// Progress reaches 100 even after a cancellation break.
			UpdateProgressTo100(WritingText, worker);
		}
	}
}
