using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using devDept;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using Xunit;

namespace Library.Tests
{
	public class TranslatorTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "translators-" + Guid.NewGuid().ToString("N"));

		public TranslatorTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		string WriteText(string name, string text)
		{
			string path = Path.Combine(folder, name);
			File.WriteAllText(path, text, Encoding.ASCII);
			return path;
		}

		// The run's first line hands a hidden step to EventLogger, whose body this code base does not hold.
		static void AssertStopsAtHiddenStep(Action run)
		{
			NotSupportedException ex = Assert.Throws<NotSupportedException>(run);
			Assert.Equal("EventLogger", new StackTrace(ex).GetFrame(0).GetMethod().DeclaringType.Name);
		}

		// A hidden string's lookup finds no resource stream to read its entry from: it stops with a
		// NullReferenceException inside the lookup class.
		static void AssertHiddenString(Exception stop, string lookup)
		{
			Assert.IsType<NullReferenceException>(stop);
			Assert.Contains(new StackTrace(stop).GetFrames(), f => f.GetMethod().DeclaringType.FullName.Split('+')[0] == lookup);
		}

		static WriteParamsWithMaterials LineOnLayer(string layerName)
		{
			Line line = new Line(0, 0, 0, 10, 0, 0) { LayerName = layerName };
			LayerKeyedCollection layers = new LayerKeyedCollection { new Layer(layerName, Color.Red, true) };
			return new WriteParamsWithMaterials(new List<Entity> { line }, layers, new BlockKeyedCollection(), new MaterialKeyedCollection(), linearUnitsType.Millimeters);
		}

		[Fact]
		public void ReadStlStopsAtItsHiddenStep()
		{
			string path = WriteText("tri.stl", "solid t\n facet normal 0 0 1\n  outer loop\n   vertex 0 0 0\n   vertex 1 0 0\n   vertex 0 1 0\n  endloop\n endfacet\nendsolid t\n");
			AssertStopsAtHiddenStep(() => new ReadSTL(path).DoWork());
		}

		[Fact]
		public void WriteStlStopsAtItsHiddenStep()
		{
			string path = Path.Combine(folder, "out.stl");
			AssertStopsAtHiddenStep(() => new WriteSTL(LineOnLayer("0"), path, true).DoWork());
		}

		[Fact]
		public void ReadNastranStopsAtItsHiddenStep()
		{
			string path = WriteText("bar.nas", "GRID    1               0.      0.      0.\nGRID    2               1.      0.      0.\nENDDATA\n");
			AssertStopsAtHiddenStep(() => new ReadNastran(path).DoWork());
		}

		[Fact]
		public void WriteNastranStopsAtItsHiddenStep()
		{
			string path = Path.Combine(folder, "out.nas");
			AssertStopsAtHiddenStep(() => new WriteNastran(LineOnLayer("0"), path).DoWork());
		}

		[Fact]
		public void ReadObjStopsAtItsHiddenStep()
		{
			WriteText("tri.mtl", "newmtl red\nKd 1 0 0\n");
			string path = WriteText("tri.obj", "mtllib tri.mtl\nv 0 0 0\nv 1 0 0\nv 0 1 0\nusemtl red\nf 1 2 3\n");
			AssertStopsAtHiddenStep(() => new ReadOBJ(path).DoWork());
		}

		[Fact]
		public void WriteObjWritesTheHeaderAndTheLayerMaterial()
		{
			string path = Path.Combine(folder, "shapes.obj");
			new WriteOBJ(LineOnLayer("Walls"), path).DoWork();

			string obj = File.ReadAllText(path);
			Assert.Contains("#Unit:              Millimeters", obj);
			Assert.Contains("mtllib shapes.mtl", obj);
			Assert.Contains("# Entity index 0", obj);
			string mtl = File.ReadAllText(Path.Combine(folder, "shapes.mtl"));
			Assert.Contains("newmtl ByLayerWalls", mtl);
			Assert.Contains("Kd 1 0 0", mtl);
		}

		[Fact]
		public void WriteObjMadeFromAnEntityListWritesTheGivenMaterials()
		{
			string path = Path.Combine(folder, "listed.obj");
			WriteParamsWithMaterials lineOnWalls = LineOnLayer("Walls");
			var materials = new Dictionary<string, Material> { { "Steel", new Material("Steel", Color.Gray) } };
			new WriteOBJ(lineOnWalls.Entities, lineOnWalls.Layers, new Dictionary<string, Block>(), materials, path, linearUnitsType.Millimeters).DoWork();

			string mtl = File.ReadAllText(Path.Combine(folder, "listed.mtl"));
			Assert.Contains("newmtl Steel", mtl);
			Assert.Contains("newmtl ByLayerWalls", mtl);
		}

		[Fact]
		public void Read3dsStopsAtItsHiddenStep()
		{
			string path = Path.Combine(folder, "empty.3ds");
			// A main chunk (0x4D4D) of six bytes: its header only.
			File.WriteAllBytes(path, new byte[] { 0x4D, 0x4D, 6, 0, 0, 0 });
			AssertStopsAtHiddenStep(() => new Read3DS(path).DoWork());
		}

		[Fact]
		public void WriteWebGLStopsAtItsHiddenStep()
		{
			string path = Path.Combine(folder, "out.html");
			AssertStopsAtHiddenStep(() => new WriteWebGL(LineOnLayer("0"), new Material("m", Color.Gray), path).DoWork());
		}

		[Fact]
		public void WriteIgesStopsAtItsHiddenStep()
		{
			string path = Path.Combine(folder, "out.igs");
			AssertStopsAtHiddenStep(() => new WriteIGES(LineOnLayer("0"), path).DoWork());
		}

		static string IgesLine(string data, char section, int sequence)
		{
			return data.PadRight(72) + section + sequence.ToString().PadLeft(7) + "\n";
		}

		[Fact]
		public void ReadIgesStopsAtItsBaseTypeInitializer()
		{
			string global = "1H,,1H;,4Htest,8Htest.igs,4Htest,4Htest,32,38,6,308,15,4Htest,1.0,2,2HMM,1,0.01;";
			string text = IgesLine("one line", 'S', 1)
				+ IgesLine(global, 'G', 1)
				+ IgesLine("     110       1       0       0       0       0       0       000000000", 'D', 1)
				+ IgesLine("     110       0       0       1       0                    LINE       0", 'D', 2)
				+ IgesLine("110,0.,0.,0.,10.,0.,0.;".PadRight(64) + "       1", 'P', 1)
				+ IgesLine("S      1G      1D      2P      1", 'T', 1);
			string path = WriteText("line.igs", text);

			AssertStopsAtBlocksAndLayersInitializer(() => new ReadIGES(path));
		}

		// ReadFileAsyncWithBlocksAndLayers keeps a hidden string in a static field, so a reader on it
		// stops as it is made, before its file is opened.
		static void AssertStopsAtBlocksAndLayersInitializer(Action make)
		{
			TypeInitializationException stop = Assert.Throws<TypeInitializationException>(make);
			Assert.Equal(typeof(ReadFileAsyncWithBlocksAndLayers).FullName, stop.TypeName);
			AssertHiddenString(stop.InnerException, "StringResources");
		}

		[Fact]
		public void ReadJtStopsAtItsBaseTypeInitializer()
		{
			string path = Path.Combine(folder, "empty.jt");
			File.WriteAllBytes(path, Encoding.ASCII.GetBytes("Version 9.5 JT".PadRight(75) + " \n\r\n "));
			AssertStopsAtBlocksAndLayersInitializer(() => new ReadJT(path));
		}

		[Fact]
		public void ReadStepStopsAtItsBaseTypeInitializer()
		{
			string path = WriteText("point.stp", "ISO-10303-21;\nHEADER;\nFILE_SCHEMA(('CONFIG_CONTROL_DESIGN'));\nENDSEC;\nDATA;\n#1=CARTESIAN_POINT('',(0.,0.,0.));\nENDSEC;\nEND-ISO-10303-21;\n");
			AssertStopsAtBlocksAndLayersInitializer(() => new ReadSTEP(path));
		}

		[Fact]
		public void ReadLasStopsAtItsHiddenStep()
		{
			string path = Path.Combine(folder, "empty.las");
			File.WriteAllBytes(path, Encoding.ASCII.GetBytes("LASF"));
			AssertStopsAtHiddenStep(() => new ReadLAS(path).DoWork());
		}

		[Fact]
		public void ReadMeditStopsAtAHiddenString()
		{
			string path = WriteText("tet.mesh", "MeshVersionFormatted 1\nVertices\n4\n0 0 0 0\n1 0 0 0\n0 1 0 0\n0 0 1 0\nTetrahedra\n1\n1 2 3 4 0\nEnd\n");
			MeditLog reader = new MeditLog(path);
			reader.DoWork();

			// Each line is first matched against a hidden StringTable marker; the reader logs the
			// lookup's failure and builds no mesh.
			Assert.Null(reader.Entities);
			Assert.StartsWith("Object reference not set to an instance of an object", reader.Errors);
		}

		// The reader keeps its errors in the protected log of ReadFileAsync.
		class MeditLog : ReadMedit
		{
			public MeditLog(string path) : base(path) { }
			public string Errors => errorLog.ToString();
		}

		[Fact]
		public void WriteAscWritesOnePointPerLine()
		{
			string path = Path.Combine(folder, "cloud.asc");
			FastPointCloud cloud = new FastPointCloud(new float[] { 1, 2, 3, 4.5f, 5, 6 });
			new WriteASC(cloud, path).DoWork();
			Assert.Equal(new[] { "1 2 3", "4.5 5 6" }, File.ReadAllLines(path));
		}

		[Fact]
		public void WriteComputingObjectsWritesPointDecimalsUnderACommaCulture()
		{
			string path = Path.Combine(folder, "plate.txt");
			var steel = new Material("steel", Color.Gray, 200000, 0.3, 250, 7.85e-9, 1.2e-5);
			var plate = new FemMesh(new List<Point3D> { new devDept.Eyeshot.Fem.Node(0, 0, 0), new devDept.Eyeshot.Fem.Node(1.5, 0, 0), new devDept.Eyeshot.Fem.Node(0, 2.25, 0) },
				new List<devDept.Eyeshot.Fem.Element> { new devDept.Eyeshot.Fem.Tria3(0, 1, 2, steel) });
			var entities = new WriteParamsWithMaterials(new List<Entity> { plate }, new LayerKeyedCollection(), new BlockKeyedCollection(), new MaterialKeyedCollection(), linearUnitsType.Millimeters);
			System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try
			{
				new WriteComputingObjects(entities, path).DoWork();
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
			Assert.Equal(new[] { "3#Nodes", "0.000,0.000,0.000", "1.500,0.000,0.000", "0.000,2.250,0.000#End" }, File.ReadAllLines(path).Take(4));
		}

		// JT quantized points: each axis maps its integers linearly onto the header's range; an axis
		// whose values are all equal (a flat part) maps them to the range start.
		[Fact]
		public void JtPointsOnAFlatAxisTakeTheStartOfItsRange()
		{
			var values = new ValueSet(null, null, null, null, new SampleHeader(0, 10, 8), new SampleHeader(2, 4, 8), new SampleHeader(5, 9, 8), null);
			var points = new CoordinateNormalizer(values, 0, 0, new[] { 0, 5 }, new[] { 3, 3 }, new[] { 1, 1 }, null, null).GetPoints();
			Assert.Equal(new float[] { 0, 2, 5, 10, 2, 5 }, points);
		}

		[Fact]
		public void WriteXmlStopsAtItsHiddenStep()
		{
			string path = Path.Combine(folder, "out.xml");
			AssertStopsAtHiddenStep(() => new WriteXML(LineOnLayer("0"), path).DoWork());
		}

		[Fact]
		public void WriteGltfStopsAtItsHiddenStep()
		{
			string path = Path.Combine(folder, "out.glb");
			AssertStopsAtHiddenStep(() => new WriteGLTF(LineOnLayer("0"), path).DoWork());
		}

		[Fact]
		public void WriteObjRunAsAWorkUnitWritesWhatItsDoWorkWrites()
		{
			string path = Path.Combine(folder, "shapes.obj");
			new WriteOBJ(LineOnLayer("Walls"), path).DoWork();
			string direct = File.ReadAllText(path);
			File.Delete(path);

			// As a workspace runs it: on a worker that reports progress and takes cancellation.
			BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
			worker.DoWork += (sender, e) => ((WorkUnit)e.Argument).DoWork((BackgroundWorker)sender, e);
			RunWorkerCompletedEventArgs completed = null;
			ManualResetEventSlim done = new ManualResetEventSlim();
			worker.RunWorkerCompleted += (sender, e) => { completed = e; done.Set(); };
			worker.RunWorkerAsync(new WriteOBJ(LineOnLayer("Walls"), path));

			Assert.True(done.Wait(30000));
			Assert.Null(completed.Error);
			Assert.False(completed.Cancelled);
			Assert.Equal(direct, File.ReadAllText(path));
		}

		[Fact]
		public void ReadAutodeskStopsAtItsBaseTypeInitializer()
		{
			string path = WriteText("line.dxf", "0\nSECTION\n2\nENTITIES\n0\nLINE\n8\n0\n10\n0\n20\n0\n30\n0\n11\n1\n21\n0\n31\n0\n0\nENDSEC\n0\nEOF\n");

			// Like ReadIGES, the DWG/DXF reader derives from ReadFileAsyncWithBlocksAndLayers and stops
			// as it is made, before the toolkit stand-in opens its file.
			TypeInitializationException stop = Assert.Throws<TypeInitializationException>(() => new ReadAutodesk(path));
			Assert.Equal(typeof(ReadFileAsyncWithBlocksAndLayers).FullName, stop.TypeName);
			AssertHiddenString(stop.InnerException, "StringResources");
		}

		[Fact]
		public void ReadIfcStopsAtItsBaseTypeInitializer()
		{
			string path = WriteText("wall.ifc", "ISO-10303-21;\nHEADER;\nFILE_SCHEMA(('IFC2X3'));\nENDSEC;\nDATA;\n#1=IFCWALL('0001',$,'Wall',$,$,$,$,$);\nENDSEC;\nEND-ISO-10303-21;\n");

			// Its base is ReadIGES's and ReadAutodesk's: the reader stops as it is made, before the IFC toolkit's stand-in.
			TypeInitializationException stop = Assert.Throws<TypeInitializationException>(() => new ReadIFC(path));
			Assert.Equal(typeof(ReadFileAsyncWithBlocksAndLayers).FullName, stop.TypeName);
		}

		// Under Mono a type that failed to load (one with a WPF field, such as Viewport or Environment) stays
		// failed in its domain, and so does every type with a field of it: a run that needs such a type, or
		// fails one, goes in a domain of its own.
		internal static string[] InOwnDomain(Func<string, string[]> run, string folder)
		{
			AppDomain domain = AppDomain.CreateDomain("own", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				return ((DomainRunner)domain.CreateInstanceAndUnwrap(typeof(DomainRunner).Assembly.FullName, typeof(DomainRunner).FullName)).Run(run, folder);
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}

		class DomainRunner : MarshalByRefObject
		{
			public string[] Run(Func<string, string[]> run, string folder) => run(folder);
		}

		[Fact]
		public void WriteAutodeskStopsAtTheToolkitActivationsHiddenString()
		{
			// The toolkit's services are started first: the activation they are given is a hidden string.
			string[] frames = InOwnDomain(WriteAutodeskStop, folder);
			Assert.Equal("StringResolver", frames[0]);
			Assert.Contains("ServicesInitializer", frames);
			Assert.False(File.Exists(Path.Combine(folder, "out.dxf")));
		}

		// WriteDatabaseParams holds a Viewport field.
		static string[] WriteAutodeskStop(string folder)
		{
			Line line = new Line(0, 0, 0, 10, 0, 0) { LayerName = "0" };
			WriteDatabaseParams model = new WriteDatabaseParams(new List<Entity> { line }, new LayerKeyedCollection { new Layer("0", Color.Red, true) }, units: linearUnitsType.Millimeters);
			NotSupportedException stop = Assert.Throws<NotSupportedException>(() => new WriteAutodesk(model, Path.Combine(folder, "out.dxf")).DoWork());
			return Array.ConvertAll(new StackTrace(stop).GetFrames(), f => f.GetMethod().DeclaringType.Name);
		}

		[Fact]
		public void WritePdfAndWritePrcStopAtTheEnvironmentTheirParametersRead()
		{
			// Their parameters are made only from an Environment, whose border settings are a WPF
			// element: Mono has no PresentationFramework, so the Environment type does not load.
			foreach (Func<string, string[]> make in new Func<string, string[]>[] { WritePdfStop, WritePrcStop })
			{
				string stop = InOwnDomain(make, folder)[0];
				Assert.Contains("devDept.Eyeshot.Environment:borderSettings", stop);
				Assert.Contains("PresentationFramework", stop);
			}
		}

		static string[] WritePdfStop(string folder) => new[] { Assert.ThrowsAny<Exception>(() => new WritePDF(new WritePdfParams(null), Path.Combine(folder, "out.pdf"))).Message };

		static string[] WritePrcStop(string folder) => new[] { Assert.ThrowsAny<Exception>(() => new WritePRC(new WritePrcParams(null), Path.Combine(folder, "out.prc"))).Message };

		[Fact]
		public void WriteStepStopsAtItsHiddenStep()
		{
			string path = Path.Combine(folder, "out.stp");
			AssertStopsAtHiddenStep(() => new WriteSTEP(LineOnLayer("0"), path).DoWork());
			Assert.False(File.Exists(path));
		}

		[Fact]
		public void LibraryExeStopsAtItsFirstLineAHiddenString()
		{
			// ConsoleRunner.Main, the exe's start, prints its menu from StringLookup first.
			System.Reflection.MethodInfo main = typeof(ReadSTL).Assembly.EntryPoint;
			Assert.Equal("ConsoleRunner", main.DeclaringType.Name);
			var stop = Assert.Throws<System.Reflection.TargetInvocationException>(() => main.Invoke(null, new object[] { new[] { Path.Combine(folder, "in.dwg"), Path.Combine(folder, "out.dxf") } }));
			AssertHiddenString(stop.InnerException, "StringLookup");
		}
	}
}
