using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using devDept.Geometry;
using System.ComponentModel;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace devDept.Eyeshot.Translators {

	/// <summary>Writes STL file.</summary>
	/// <remarks>Specifications are available at <a href="http://www.ennex.com/~fabbers/StL.asp">http://www.ennex.com/~fabbers/StL.asp</a>.</remarks>
	public class WriteSTL : WriteFileAsync {

		readonly bool ascii;

		/// <summary>
		/// Writes a STL file from Entities in a <see cref="Workspace">Workspace</see>.
		/// </summary>
		/// <param name="workspace">Workspace to be written.</param>
		/// <param name="filePath">Path and name of the output file.</param>
		/// <param name="ascii">Indicates if the the output file should be written as ASCII.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		public WriteSTL(IWorkspace workspace, string filePath, bool ascii = false, bool selectedOnly = false) : this(workspace.Document, filePath, ascii, selectedOnly) { }

		/// <summary>
		/// Writes a STL file from Entities in a <see cref="Document">Document</see>.
		/// </summary>
		/// <param name="document">Document to be written.</param>
		/// <param name="filePath">Path and name of the output file.</param>
		/// <param name="ascii">Indicates if the the output file should be written as ASCII.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		public WriteSTL(Document document, string filePath, bool ascii = false, bool selectedOnly = false) : this(new WriteParams(document, selectedOnly), filePath, ascii) { }

		/// <summary>
		/// Writes a STL file from Entities in a <see cref="Workspace">Workspace</see>.
		/// </summary>
		/// <param name="workspace">Workspace to be written.</param>
		/// <param name="stream">File stream to write to.</param>
		/// <param name="ascii">Indicates if the the output file should be written as ASCII.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		public WriteSTL(IWorkspace workspace, Stream stream, bool ascii = false, bool selectedOnly = false) : this(workspace.Document, stream, ascii, selectedOnly) { }

		/// <summary>
		/// Writes a STL file from Entities in a <see cref="Document">Document</see>.
		/// </summary>
		/// <param name="document">Document to be written.</param>
		/// <param name="stream">File stream to write to.</param>
		/// <param name="ascii">Indicates if the the output file should be written as ASCII.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		public WriteSTL(Document document, Stream stream, bool ascii = false, bool selectedOnly = false) : this(new WriteParams(document, selectedOnly), stream, ascii) { }

		/// <summary>
		/// Writes a STL file from Entities in a <see cref="Workspace">Workspace</see>.
		/// </summary>
		/// <param name="workspace">Workspace to be written.</param>
		/// <param name="filePath">Path and name of the output file.</param>
		/// <param name="deviation">Linear deviation.</param>
		/// <param name="ascii">Indicates if the the output file should be written as ASCII.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		public WriteSTL(IWorkspace workspace, string filePath, double deviation, bool ascii = false, bool selectedOnly = false) : this(workspace.Document, filePath, deviation, ascii, selectedOnly) { }

		/// <summary>
		/// Writes a STL file from Entities in a <see cref="Document">Document</see>.
		/// </summary>
		/// <param name="document">Document to be written.</param>
		/// <param name="filePath">Path and name of the output file.</param>
		/// <param name="deviation">Linear deviation.</param>
		///<param name="ascii">Indicates if the the output file should be written as ASCII.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		public WriteSTL(Document document, string filePath, double deviation, bool ascii = false, bool selectedOnly = false) : this(new WriteParams(document, selectedOnly), filePath, deviation, ascii) { }

		/// <summary>
		/// Writes a STL file from Entities in a <see cref="Workspace">Workspace</see>.
		/// </summary>
		/// <param name="workspace">Workspace to be written.</param>
		/// <param name="stream">File stream to write to.</param>
		/// <param name="deviation">Linear deviation.</param>
		/// <param name="ascii">Indicates if the the output file should be written as ASCII.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		public WriteSTL(IWorkspace workspace, Stream stream, double deviation, bool ascii = false, bool selectedOnly = false) : this(workspace.Document, stream, deviation, ascii, selectedOnly) { }

		/// <summary>
		/// Writes a STL file from Entities in a <see cref="Document">Document</see>.
		/// </summary>
		/// <param name="document">Document to be written.</param>
		/// <param name="stream">File stream to write to.</param>
		/// <param name="deviation">Linear deviation.</param>
		/// <param name="ascii">Indicates if the the output file should be written as ASCII.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		public WriteSTL(Document document, Stream stream, double deviation, bool ascii = false, bool selectedOnly = false) : this(new WriteParams(document, selectedOnly), stream, deviation, ascii) { }

		/// <summary>
		/// Writes a STL file from Entities.
		/// </summary>
		/// <param name="writeParams">Parameters for writing operations.</param>
		/// <param name="filePath">Path and name of the output file.</param>
		/// <param name="ascii">Indicates if the the output file should be written as ASCII.</param>
		public WriteSTL(WriteParams writeParams, string filePath, bool ascii = false) : base(writeParams, filePath) {
			this.ascii = ascii;
			init();
		}

		/// <summary>
		/// Writes a STL file from Entities.
		/// </summary>
		/// <param name="writeParams">Parameters for writing operations.</param>
		/// <param name="stream">File stream to write to.</param>
		/// <param name="ascii">Indicates if the the output file should be written as ASCII.</param>
		public WriteSTL(WriteParams writeParams, Stream stream, bool ascii = false) : base(writeParams, stream) {
			this.ascii = ascii;
			init();
		}

		/// <summary>
		/// Writes a STL file from Entities.
		/// </summary>
		/// <param name="writeParams">Parameters for writing operations.</param>
		/// <param name="filePath">Path and name of the output file.</param>
		/// <param name="deviation">Linear deviation.</param>
		/// <param name="ascii">Indicates if the the output file should be written as ASCII.</param>
		public WriteSTL(WriteParams writeParams, string filePath, double deviation, bool ascii = false) : base(writeParams, filePath) {
			Deviation = deviation;
			this.ascii = ascii;
			init();
		}

		/// <summary>
		/// Writes a STL file from Entities.
		/// </summary>
		/// <param name="writeParams">Parameters for writing operations.</param>
		/// <param name="stream">File stream to write to.</param>
		/// <param name="deviation">Linear deviation.</param>
		/// <param name="ascii">Indicates if the the output file should be written as ASCII.</param>
		public WriteSTL(WriteParams writeParams, Stream stream, double deviation, bool ascii = false) : base(writeParams, stream) {
			Deviation = deviation;
			this.ascii = ascii;
			init();
		}

		#region Obsolete Constructors

		/// <summary>
		/// Writes a STL file.
		/// </summary>
		/// <param name="entList">Entities to be written.</param>
		/// <param name="layerList">Layers.</param>
		/// <param name="blockDict">Block dictionary.</param>
		/// <param name="filePath">Path and name of the output file.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string filePath, bool selectedOnly = false) : base(entList, layerList, blockDict, filePath) {
			this.selectedOnly = selectedOnly;
		}

		/// <summary>
		/// Writes a STL file.
		/// </summary>
		/// <param name="entList">Entities to be written.</param>
		/// <param name="layerList">Layers.</param>
		/// <param name="blockDict">Block dictionary.</param>
		/// <param name="stream">File stream to write to.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, Stream stream, bool selectedOnly = false) : base(entList, layerList, blockDict, stream) {
			this.selectedOnly = selectedOnly;
		}

		/// <summary>
		/// Writes a STL file.
		/// </summary>
		/// <param name="entList">Entities to be written.</param>
		/// <param name="layerList">Layers.</param>
		/// <param name="blockDict">Block dictionary.</param>
		/// <param name="filePath">Path and name of the output file.</param>
		/// <param name="deviation">Linear deviation.</param>
		/// <param name="ascii">Indicates if the the output file should be written as ASCII.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string filePath, double deviation, bool ascii = false, bool selectedOnly = false) : base(entList, layerList, blockDict, filePath) {
			this.selectedOnly = selectedOnly;
			Deviation = deviation;
			this.ascii = ascii;
		}

		/// <summary>
		/// Writes a STL file.
		/// </summary>
		/// <param name="entList">Entities to be written.</param>
		/// <param name="layerList">Layers.</param>
		/// <param name="blockDict">Block dictionary.</param>
		/// <param name="stream">File stream to write to.</param>
		/// <param name="deviation">Linear deviation.</param>
		/// <param name="ascii">Indicates if the the output file should be written as ASCII.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, System.IO.Stream stream, double deviation, bool ascii = false, bool selectedOnly = false) : base(entList, layerList, blockDict, stream) {
			this.selectedOnly = selectedOnly;
			Deviation = deviation;
			this.ascii = ascii;
		}

		#endregion

		public static new Geometry.supportedLinearUnitsType SupportedLinearUnitsType => Geometry.supportedLinearUnitsType.Unitless;

		public override void DoWork(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs doWorkEventArgs) {
			Debug.Capture(Debug.Telemetries.WriteSTL, Debug.ItemAssembly, this);

			try {
				if (ascii)
					asciiSTL(worker, doWorkEventArgs);
				else
					binarySTL(worker, doWorkEventArgs);

				UpdateProgressTo100(ComposingText, worker);
			}
			catch (Exception ex) {
				string msg = ex.Message;
				log.AppendLine(msg);
				throw new EyeshotException(msg, ex);
			}
			finally {
				this.CloseStream();
			}
		}

		void asciiSTL(System.ComponentModel.BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs) {
			TextWriter tw = new StreamWriter(this.Stream ?? File.Open(this.FilePath, FileMode.Create, FileAccess.Write), Encoding.ASCII);
			this.SetWriter(tw);

			int step = 0;
			IList<Entity> eList = this.GetEntities();
			int eListCount = eList.Count;
			// write faces
			for (int i = 0; i < eListCount; i++) {
				Entity en = eList[i];
				Layer layer;

				if (this.IsVisible(en, out layer)) {
					en.WriteMesh(tw, step++, Deviation, Angle, blocks);
				}

				if (!UpdateProgressAndCheckCancelled(++step, eListCount, ComposingText, worker, doWorkEventArgs, false))
					return;
			}
			UpdateProgressTo100(ComposingText, worker);
		}

		void binarySTL(System.ComponentModel.BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs) {
			BinaryWriter bw = new BinaryWriter(this.Stream ?? File.Open(this.FilePath, FileMode.Create));
			this.SetWriter(bw);

			int k = 0;

			IList<Entity> eList = this.GetEntities();
			int eListCount = eList.Count;

			// face arrays
			List<double[,]> meshes = new List<double[,]>();

			int resMax = 0;
			for (int i = 0; i < eListCount; i++) {
				Entity en = eList[i];
				double[,] res;

				Layer layer;
				if (this.IsVisible(en, out layer)) {
					res = en.GetPointGrid(Deviation, Angle, blocks);
					meshes.Add(res);
					resMax += res.GetLength(0);
				}

				if (!UpdateProgressAndCheckCancelled(i, eListCount, ComposingEntitiesText, worker, doWorkEventArgs, false))
					return;
			}

			UpdateProgressTo100(ComposingEntitiesText, worker);

			// copy partial arrays in final ones
			double[,] res2 = new double[resMax, 9];
			int offset = 0;
			foreach (double[,] m in meshes) {
				Array.Copy(m, 0, res2, offset, m.Length);
				offset += m.Length;
			}

			int n = res2.GetLength(0);
			// header comment
			char[] faceString = "STL created by Eyeshot".PadRight(80).ToCharArray();
			bw.Write(faceString);

			bw.Write(n);
			Point3D p0 = new Point3D();
			Point3D p1 = new Point3D();
			Point3D p2 = new Point3D();
			for (int i = 0; i < n; i++) {
				p0.X = res2[i, 0];
				p0.Y = res2[i, 1];
				p0.Z = res2[i, 2];
				p1.X = res2[i, 3];
				p1.Y = res2[i, 4];
				p1.Z = res2[i, 5];
				p2.X = res2[i, 6];
				p2.Y = res2[i, 7];
				p2.Z = res2[i, 8];
				Vector3D nor = new Vector3D(p0, p1, p2);
				if(nor.IsZero) {
					nor.X = 1;
					nor.Y = 0;
					nor.Z = 0;
				}
				nor.WriteAsFloat(bw);
				p0.WriteAsFloat(bw);
				p1.WriteAsFloat(bw);
				p2.WriteAsFloat(bw);
				bw.Write((short)0);

				// update progress bar
				if (!UpdateProgressAndCheckCancelled(i, n, WritingText, worker, doWorkEventArgs, false))
					break;
			}

			UpdateProgressTo100(WritingText, worker);
		}
	}
}
