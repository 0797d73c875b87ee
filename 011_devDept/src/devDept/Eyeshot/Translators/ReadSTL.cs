/*
 * Imports STL data from a file or stream into Eyeshot mesh entities on a background worker. DoWork
 * calls ReadData, which peeks at the first two lines to choose the ASCII or the binary parser.
 * Both parsers collect triangle corner points, hand them to ConvertTriangles to fill a Mesh,
 * optionally split meshes into disjoint parts, and then set the inherited Entities and Result.
 * ReadData closes the stream in a finally block and writes any exception to the log instead of
 * rethrowing it, after which DoWork can flag every mesh as lightweight.
 */
using System;
using System.IO;
using System.Text;
using devDept.Geometry;
using System.ComponentModel;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Translators
{
	public class ReadSTL : ReadFileAsync
	{
		/// <summary>
		/// The other file-path constructors chain here; those that take no splitDisjoint argument
		/// pass false.
		/// </summary>
		public ReadSTL(string filePath, bool lightWeight, bool splitDisjoint, Entities.Mesh.natureType meshNature) : base(filePath) { this.lightWeight = lightWeight; this.splitDisjoint = splitDisjoint; this.meshNature = meshNature; }
		public ReadSTL(string filePath, bool lightWeight, Entities.Mesh.natureType meshNature) : this(filePath, lightWeight, false, meshNature) { }
		public ReadSTL(string filePath, Entities.Mesh.natureType meshNature) : this(filePath, false, false, meshNature) { }
		/// <summary>
		/// With no explicit nature, lightweight reading uses Plain and normal reading uses Smooth;
		/// ReadSTL(path, true) yields Plain, which IsMeshWithNormals accepts, so facet normals are
		/// kept.
		/// </summary>
		public ReadSTL(string filePath, bool lightWeight) : this(filePath, lightWeight, lightWeight ? Mesh.natureType.Plain : Mesh.natureType.Smooth) { }
		public ReadSTL(string filePath) : this(filePath, false, (Mesh.natureType)5) { }

		public ReadSTL(Stream stream) : this(stream, false) { }
		public ReadSTL(Stream stream, bool lightWeight) : this(stream, lightWeight, false, lightWeight ? Mesh.natureType.Plain : Mesh.natureType.Smooth) { }
		public ReadSTL(Stream stream, Entities.Mesh.natureType meshNature) : this(stream, false, false, meshNature) { }
		public ReadSTL(Stream stream, bool lightWeight, Entities.Mesh.natureType meshNature) : this(stream, lightWeight, false, meshNature) { }
		/// <summary>
		/// The stream constructors mirror the file-path ones and reach this overload with the same
		/// defaults.
		/// </summary>
		public ReadSTL(Stream stream, bool lightWeight, bool splitDisjoint, Entities.Mesh.natureType meshNature) : base(stream) { this.lightWeight = lightWeight; this.splitDisjoint = splitDisjoint; this.meshNature = meshNature; }


		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		readonly Entities.Mesh.natureType meshNature;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		readonly bool lightWeight;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		readonly bool splitDisjoint;

		/// <summary>
		/// Defaults to true, so triangles go through BuildCleanTriangles unless Compact is set to
		/// false before DoWork runs.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		bool compact = true;

		public override supportedLinearUnitsType SupportedLinearUnitsType
		{
			get { return supportedLinearUnitsType.Unitless; }
		}

		public bool Compact
		{
			get { return compact; }
			set { compact = value; }
		}

		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			var dummy = true;
			EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), nameof(ReadSTL), new object[] { dummy });

			ReadData(worker, doWorkEventArgs);

			// The null check skips this step when no parser assigned Entities, for example after
			// an exception was caught in ReadData.
			if (Entities != null && lightWeight)
			{
				foreach (Entities.Mesh mesh in Entities)
				{
					mesh.LightWeight = true;
					mesh.UpdateBoundingBox();
					mesh.RegenMode = regenType.CompileOnly;
				}
			}

			UpdateProgressTo100(ParsingText, worker);
		}

		void ReadData(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			try
			{
				// The reader buffers ahead of what it returns, so after peeking at two lines the
				// stream is rewound; ReadDataAscii also discards this reader's buffer before
				// rereading from the start.
				TextReader text = new StreamReader(Stream, Encoding.ASCII);
				string firstLine = text.ReadLine();
				string secondLine = text.ReadLine();
				Stream.Position = 0;

				// Invariant lowercasing lets "SOLID" or "Facet Normal" match the checks below.
				if (firstLine != null) firstLine = firstLine.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				if (secondLine != null) secondLine = secondLine.ToLower(System.Globalization.CultureInfo.InvariantCulture);

				//Check if the first line starts with "solid" and the second line contains "facet" in which case the file is interpreted as STL ASCII, otherwise the file is interpreted as STL binary
				if (firstLine == null)
				{
					// An empty stream yields no entities and still counts as a successful read.
					Entities = new Entity[] { };
					Result = true;
				}
				else if (firstLine.StartsWith("solid") && secondLine!=null && secondLine.Contains("facet")) ReadDataAscii(text, Stream, meshNature, worker, doWorkEventArgs);
				else ReadDataBinary(Stream, meshNature, worker, doWorkEventArgs);
			}
			catch(Exception e)
			{
				// Result is not set here, so it keeps whatever value it had before the exception.
				log.AppendLine(e.Message);
				log.AppendLine();
			}
			finally
			{
				CloseStream();
			}
		}

		void ReadDataAscii(TextReader text, Stream stream, Entities.Mesh.natureType meshNature, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			string[] wordsInLine;
			string line;
			bool successful = true;
			Entities.Mesh currentMesh;

			List<Entity> entityList = new List<Entity>();

			// Index into triangleVertices for the next vertex line; it is reset to zero at each
			// endfacet.
			int currentVertice = 0;

			//Triangle vertices
			Point3D[] triangleVertices = new Point3D[3];

			//Facets points
			List<Point3D> points = new List<Point3D>();

			//Facets normals
			List<Vector3D> normalsList = new List<Vector3D>();

			//Used to track completation percentage
			stream.Position = 0;
			((StreamReader)text).DiscardBufferedData();
			int lengthRead = 0;
			// The stream length is cast to int, and lengthRead only estimates the bytes consumed;
			// a 10-character line adds 12.
			int length = (int)stream.Length;

			//Reads whole file into list entityList
			currentMesh = new Entities.Mesh(meshNature);

			var meshDoesSupportNormals = IsMeshWithNormals(meshNature);

			while ((line = text.ReadLine()) != null)
			{
				if (line.Length>0)
				{
					lengthRead += line.Length + 2; //for computing a precise progress we need to know if file has been saved with CRLF (+2) or LF (+1). Actually we don't know and error in progress computing is very small (30000 chars error with a 2 Gb file)
					line = line.Trim();
					// Splitting on spaces with RemoveEmptyEntries tolerates repeated spaces
					// between keywords and numbers.
					wordsInLine = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

					if (wordsInLine.Length > 0)
					{
						wordsInLine[0] = wordsInLine[0].ToLower(System.Globalization.CultureInfo.InvariantCulture);

						if (wordsInLine[0] == "endsolid")
						{
							//End of a solid
							Entities.Mesh.natureType nt = meshNature;
							// Each endsolid closes the current mesh and starts a new one, so a
							// file with two solids produces two meshes.
							ConvertTriangles(points.ToArray(), nt, Compact, currentMesh);
							// Normals stay unassigned when none were collected, for example for
							// natures rejected by IsMeshWithNormals.
							if (normalsList.Count > 0) currentMesh.Normals = normalsList.ToArray();
							entityList.Add(currentMesh);
							points.Clear();
							normalsList.Clear();

							currentMesh = new Entities.Mesh(meshNature);
						}
						else if (wordsInLine[0] == "endfacet")
						{
							currentVertice = 0;
						}
						else if (wordsInLine[0] == "vertex")
						{
							//Vertices
							triangleVertices[currentVertice++] = new Point3D(Utility.FloatParse(wordsInLine[1]), Utility.FloatParse(wordsInLine[2]), Utility.FloatParse(wordsInLine[3]));
						}
						else if (wordsInLine[0] == "endloop")
						{
							// Points are added once per facet, so the flat list holds three
							// consecutive corners for each triangle.
							points.AddRange(triangleVertices);                                

							//Reading progress
							if (!UpdateProgressAndCheckCancelled(lengthRead, length, ParsingText, worker, doWorkEventArgs))
							{
								successful = false;
								break;
							}
						}
						else if ((wordsInLine[0] == "facet" && wordsInLine[1].ToLower() == "normal") && IsMeshWithNormals(meshNature))
						{
							normalsList.Add(new Vector3D(Utility.FloatParse(wordsInLine[2]), Utility.FloatParse(wordsInLine[3]), Utility.FloatParse(wordsInLine[4])));
						}
					}
				}
			}

			// Progress is forced to 100 even after cancellation.
			UpdateProgressTo100(ParsingText, worker);

			if (successful)
			{
				if (splitDisjoint)
				{
					var list = new List<Entity>();
					foreach(Entities.Mesh m in entityList)
					{
						foreach (var mSub in m.SplitDisjoint())
							list.Add(mSub);
					}
					Entities = list.ToArray();
				}
				else
				{
					Entities = entityList.ToArray();
				}
			}

			Result = successful;
		}

		/// <summary>
		/// Facet normals are stored only for these four natures; every other nature discards them
		/// in both parsers.
		/// </summary>
		bool IsMeshWithNormals(Entities.Mesh.natureType n)
		{
			return n == Mesh.natureType.ColorPlain ||
				n == Mesh.natureType.MulticolorPlain ||
				n == Mesh.natureType.Plain ||
				n == Mesh.natureType.RichPlain;
		}

		/// <summary>
		/// The triangles array is flat, with three consecutive corners per triangle.
		/// </summary>
		void ConvertTriangles(Point3D[] triangles, Entities.Mesh.natureType meshType, bool compact, Entities.Mesh currentMesh)
		{
			if (compact)
			{
				UtilityEx.BuildCleanTriangles(triangles, out var vertices, out var indexTriangles, meshType);
				currentMesh.Vertices = vertices;
				currentMesh.Triangles = indexTriangles;
			}
			else
			{
				currentMesh.Vertices = triangles;

				// For example, 6 corners give 2 triangles indexed (0,1,2) and (3,4,5), with no
				// vertex shared between triangles.
				int numOfTriangles = currentMesh.Vertices.Length / 3;
				IndexTriangle[] meshTri = new IndexTriangle[numOfTriangles];

				for (int i = 0; i < numOfTriangles; ++i)
					meshTri[i] = new IndexTriangle(i * 3, i * 3 + 1, i * 3 + 2);

				currentMesh.Triangles = meshTri;
				// Only this uncompacted path marks the mesh lightweight here.
				currentMesh.LightWeight = true;
			}
		}        

		/// <summary>
		/// The binary layout is an 80-byte header, a 4-byte triangle count, and then a 50-byte
		/// record per facet.
		/// </summary>
		void ReadDataBinary(Stream stream, Entities.Mesh.natureType meshNature, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			BinaryReader binReader = new BinaryReader(stream, Encoding.ASCII);
			Entities.Mesh currentMesh = null;
			bool successful = true;

			//80 unused bytes
			string header = new string(binReader.ReadChars(80));

			//4-byte unsigned integer indicating the number of triangles in the file
			int triangleCount = binReader.ReadInt32();
			// For example, a count of 1000 needs 50000 bytes after the count; a shorter stream is
			// rejected before the arrays below are allocated.
			if (triangleCount > 0 && (long)triangleCount * 50 > stream.Length - stream.Position)
				throw new EndOfStreamException("The triangle count in the STL header exceeds the data available in the file.");

			// A zero count, or one whose top bit makes it negative as an Int32, produces an empty
			// entity array.
			if (triangleCount > 0)
			{
				currentMesh = new Entities.Mesh(meshNature);
				var meshDoesSupportNormals = IsMeshWithNormals(meshNature);
				//Each facet is defined by 4 vectors with 12 bytes and then unused so each facet requires exactly 50 bytes. 

				//Setup some helpers
				if (meshDoesSupportNormals)
				{
					// One normal slot per triangle, filled in file order through
					// currentNormalIndex.
					currentMesh.Normals = new Vector3D[triangleCount];
				}
				
				// Three corner points per triangle, written in sequence through t.
				Point3D[] triangles = new Point3D[triangleCount * 3];
				int t = 0;

				int currentNormalIndex = 0;
				for (int i = 0; i < triangleCount; ++i)
				{
					//each facet is defined by 4 vectors x,y,z

					var n = new Vector3D();
					var a1 = new Point3D();
					var a2 = new Point3D();
					var a3 = new Point3D();

					//get normal vector
					n.X = binReader.ReadSingle();
					n.Y = binReader.ReadSingle();
					n.Z = binReader.ReadSingle();

					//vertices 1-3
					a1.X = binReader.ReadSingle();
					a1.Y = binReader.ReadSingle();
					a1.Z = binReader.ReadSingle();

					a2.X = binReader.ReadSingle();
					a2.Y = binReader.ReadSingle();
					a2.Z = binReader.ReadSingle();

					a3.X = binReader.ReadSingle();
					a3.Y = binReader.ReadSingle();
					a3.Z = binReader.ReadSingle();

					//Skip attribute byte count, have never seen this data
					binReader.ReadUInt16();

					if (meshDoesSupportNormals)
					{
						currentMesh.Normals[currentNormalIndex++] = n;
					}

					triangles[t++] = a1;
					triangles[t++] = a2;
					triangles[t++] = a3;

					// Progress here is measured in triangles read rather than in bytes.
					if (!UpdateProgressAndCheckCancelled(i, triangleCount, ParsingText, worker, doWorkEventArgs))
					{
						successful = false;
						break;
					}
				}

				UpdateProgressTo100(ParsingText, worker);

				if (successful)
				{
					// The whole binary file becomes a single mesh before any splitting.
					ConvertTriangles(triangles, meshNature, Compact, currentMesh);

					if (splitDisjoint)
					{
						var meshes = currentMesh.SplitDisjoint();
						Entities = new Entity[meshes.Length];
						for (int i = 0; i < meshes.Length; i++)
							Entities[i] = meshes[i];
					}                        
					else Entities = new Entity[] { currentMesh };
				}
			}
			else Entities = new Entity[] { };

			// False only when the worker was cancelled partway through the facets.
			Result = successful;
		}

	}
}
