using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Dicom;
using devDept.Eyeshot.Entities;
using TransferSyntaxDictionary = devDept.Eyeshot.Triangulation.Dicom.TransferSyntaxDictionary;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;
using Xunit;

namespace Library.Tests
{
	// DICOM, collision, hidden lines and sketch solving, each run as a caller runs it.
	public class AnalysisJobTests
	{
		// A hidden string's lookup finds no resource stream to read its entry from: it stops with a
		// NullReferenceException inside the lookup class.
		static void AssertHiddenString(Exception stop, string lookup)
		{
			Assert.IsType<NullReferenceException>(stop);
			Assert.Contains(new StackTrace(stop).GetFrames(), f => f.GetMethod().DeclaringType.FullName.Split('+')[0] == lookup);
		}

		static void WriteElement(BinaryWriter writer, ushort group, ushort element, string vr, byte[] value)
		{
			writer.Write(group);
			writer.Write(element);
			writer.Write(Encoding.ASCII.GetBytes(vr));
			writer.Write((ushort)value.Length);
			writer.Write(value);
		}

		[Fact]
		public void DicomReaderStopsAtItsFirstHiddenString()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dcm");
			using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
			{
				writer.Write(new byte[128]);
				writer.Write(Encoding.ASCII.GetBytes("DICM"));
				WriteElement(writer, 0x0002, 0x0010, "UI", Encoding.ASCII.GetBytes("1.2.840.10008.1.2.1\0"));
				WriteElement(writer, 0x0010, 0x0010, "PN", Encoding.ASCII.GetBytes("Doe^J "));
				WriteElement(writer, 0x0028, 0x0010, "US", BitConverter.GetBytes((ushort)2));
			}
			try
			{
				// The reader's transfer syntax starts as a hidden string: it stops as it is made.
				AssertHiddenString(Xunit.Record.Exception(() => new DicomReader(path).ReadDocument()), "StringTable");

				// The name of the file's transfer syntax: the table is made of hidden strings.
				TypeInitializationException stop = Assert.Throws<TypeInitializationException>(() => TransferSyntaxDictionary.GetTransferSyntaxName("1.2.840.10008.1.2.1"));
				Assert.Equal(typeof(TransferSyntaxDictionary).FullName, stop.TypeName);
				AssertHiddenString(stop.InnerException, "StringResources");

				// The tag dictionary the reader keys the file's elements by (an implicit-VR file takes
				// their VR from it).
				string patientName = DicomDictionary.FormatTag(0x00100010);
				Assert.Equal("(0010,0010)", patientName);
				Assert.Equal("PN", DicomDictionary.GetVR(patientName));
				Assert.Equal("Rows", DicomDictionary.GetTagName("(0028,0010)"));
				Assert.Equal(0x00280010u, DicomDictionary.ParseTag("(0028,0010)"));
			}
			finally
			{
				File.Delete(path);
			}
		}

		// A box as a polyline through the eight corners of a cube of side 2.
		static LinearPath Box(double x, double y, double z)
		{
			Point3D[] corners = new Point3D[8];
			for (int i = 0; i < 8; i++)
				corners[i] = new Point3D(x + 2 * (i & 1), y + 2 * ((i >> 1) & 1), z + 2 * ((i >> 2) & 1));
			return new LinearPath(corners);
		}

		[Fact]
		public void CollisionDetectionFindsTheOneOverlappingPairOfBoxes()
		{
			LinearPath a = Box(0, 0, 0), b = Box(1, 1, 1), c = Box(10, 0, 0), d = Box(10, 3, 0);
			List<Entity> entities = new List<Entity> { a, b, c, d };

			CollisionDetection byBoxes = new CollisionDetection(entities, new BlockKeyedCollection(), false);
			byBoxes.DoWork();

			CollisionDetection2D.CollisionResult pair = Assert.Single(byBoxes.Result);
			Assert.Same(a, pair.CollidedEntities.Item1.Entity);
			Assert.Same(b, pair.CollidedEntities.Item2.Entity);

			// The triangle check takes meshes only: the boxes overlap, but the polylines are not confirmed.
			CollisionDetection accurate = new CollisionDetection(entities, new BlockKeyedCollection(), false, collisionCheckType.Accurate);
			accurate.DoWork();
			Assert.Empty(accurate.Result);
			Assert.Contains("LinearPath can't be computed", accurate.Log);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void ExportHiddenLines(IList<Entity> entities, string path)
		{
			Viewport viewport = new Viewport { Size = new Size(200, 100) };
			HiddenLinesViewOnFile view = new HiddenLinesViewOnFile(new HiddenLinesViewSettingsEx(viewport, null, hiddenLinesViewType.RealHiddenLines, entities), path);
			view.DoWork();
			view.WorkCompleted(null);
		}

		[Fact]
		public void HiddenLinesViewOnFileStopsAtTheViewportsWpfTypes()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".emf");

			// The viewport holds WPF legends (FrameworkElements): Mono, which has no WPF, cannot load it.
			string stop = TranslatorTests.InOwnDomain(HiddenLinesStop, path)[0];
			Assert.Contains("devDept.Eyeshot.Viewport", stop);
			Assert.Contains("PresentationFramework", stop);
			Assert.False(File.Exists(path));
		}

		static string[] HiddenLinesStop(string path)
		{
			List<Entity> entities = new List<Entity> { new Line(0, 0, 0, 10, 0, 0), new Line(0, 5, 0, 10, 5, 0) };
			return new[] { Assert.Throws<TypeLoadException>(() => ExportHiddenLines(entities, path)).Message };
		}

		[Fact]
		public void RectangleSolveStopsAtItsStatusTextOnceTheConstraintsHold()
		{
			Sketch sketch = new Sketch(devDept.Geometry.Plane.XY);
			SketchLine[] sides = sketch.AddRectangle(1, 1, 4, 2, 0, false, true).Cast<SketchLine>().ToArray();
			sides[2].StartPoint.SetPosition(3.5, 2.5);
			Assert.True(sketch.Constraints.Sum(SketchSolverTests.Residual) > 0.1);

			Exception stop = Xunit.Record.Exception(() => sketch.Solve());

			AssertHiddenString(stop, "StringResources");
			Assert.Contains(new StackTrace(stop).GetFrames(), f => f.GetMethod().DeclaringType.Name == "ConstraintSystemSolver" && f.GetMethod().Name == "Solve");
			// The status text is read once the iterations have converged: the rectangle is whole again.
			Assert.All(sketch.Constraints, c => Assert.Equal(0, SketchSolverTests.Residual(c), 6));
			Assert.Equal(4, sides[0].StartPoint.PlanePosition.DistanceTo(sides[0].EndPoint.PlanePosition), 6);
			Assert.Equal(2, sides[1].StartPoint.PlanePosition.DistanceTo(sides[1].EndPoint.PlanePosition), 6);
		}
	}
}
