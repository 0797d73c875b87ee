using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Fem;
using devDept.Eyeshot.Triangulation;
using devDept.Geometry;
using Xunit;

namespace Library.Tests
{
#pragma warning disable CS0618 // Mesher, Delaunay and EarClipping are kept obsolete by the library itself.
	public class ModellingJobTests
	{
		// A hidden string's lookup finds no resource stream to read its entry from: it stops with a
		// NullReferenceException inside the lookup class.
		static void AssertHiddenString(Exception stop, string lookup)
		{
			Assert.IsType<NullReferenceException>(stop);
			Assert.Contains(new StackTrace(stop).GetFrames(), f => f.GetMethod().DeclaringType.FullName.Split('+')[0] == lookup);
		}

		// Mesh keeps its serialization key, a hidden string, in a static field: the type stops as it
		// is first touched.
		static void AssertStopsAtMeshTypeInitializer(Action run, string caller)
		{
			TypeInitializationException stop = Assert.Throws<TypeInitializationException>(run);
			Assert.Equal(typeof(Mesh).FullName, stop.TypeName);
			AssertHiddenString(stop.InnerException, "StringResources");
			if (caller != null)
				Assert.Equal(caller, new StackTrace(stop).GetFrame(0).GetMethod().Name);
		}

		static double Area(IList<Point2D> v, IEnumerable<IndexTriangle> triangles)
		{
			return triangles.Sum(t => Math.Abs((v[t.V2].X - v[t.V1].X) * (v[t.V3].Y - v[t.V1].Y) - (v[t.V3].X - v[t.V1].X) * (v[t.V2].Y - v[t.V1].Y)) / 2);
		}

		static Surface Patch(double[] a, double[] b, double[] c, double[] d)
		{
			Point4D[,] cp = { { new Point4D(a[0], a[1], a[2], 1), new Point4D(d[0], d[1], d[2], 1) }, { new Point4D(b[0], b[1], b[2], 1), new Point4D(c[0], c[1], c[2], 1) } };
			return new Surface(1, new double[] { 0, 0, 1, 1 }, 1, new double[] { 0, 0, 1, 1 }, cp);
		}

		[Fact]
		public void MeshStopsAtItsTypeInitializer()
		{
			// Welding, normals, transforms and plane sections are all members of a Mesh.
			AssertStopsAtMeshTypeInitializer(() => new Mesh(), null);
		}

		[Fact]
		public void SurfaceMeshingStopsAtMeshTypeInitializer()
		{
			Surface square = Patch(new double[] { 0, 0, 0 }, new double[] { 1, 0, 0 }, new double[] { 1, 1, 0 }, new double[] { 0, 1, 0 });
			// The surface is tessellated; the run stops where the tessellation becomes a Mesh.
			AssertStopsAtMeshTypeInitializer(() => square.ConvertToMesh(0.01, 0.1, Mesh.natureType.Plain, false), "ConvertToMesh");
		}

		[Fact]
		public void BrepBooleansStopAtTheirHiddenTelemetryName()
		{
			Brep a = Brep.CreateCylinder(1, 2), b = Brep.CreateCylinder(1, 2);
			b.Translate(1, 0, 0);
			NullReferenceException stop = Assert.Throws<NullReferenceException>(() => Brep.Union(a, b));
			AssertHiddenString(stop, "StringResources");
			Assert.Contains(new StackTrace(stop).GetFrames(), f => f.GetMethod().Name == "BooleanOperation");
		}

		[Fact]
		public void SettingTheFacesAgainKeepsOneParentOnEachBoundaryEdge()
		{
			Point3D[] corners = { new Brep.Vertex(0, 0, 0), new Brep.Vertex(1, 0, 0), new Brep.Vertex(1, 1, 0), new Brep.Vertex(0, 1, 0) };
			Brep.Edge[] edges = Enumerable.Range(0, 4).Select(i => new Brep.Edge(new Line(corners[i], corners[(i + 1) % 4]), i, (i + 1) % 4)).ToArray();
			Brep.Face face = new Brep.Face(new PlanarSurf(Plane.XY), new Brep.Loop(Enumerable.Range(0, 4).Select(i => new Brep.OrientedEdge(i)).ToArray()));
			Brep square = new Brep(corners, edges, new[] { face });

			square.Faces = square.Faces;
			square.Vertices = square.Vertices;

			Assert.All(square.Edges, e => Assert.Equal(new[] { 0 }, e.Parents));
		}

		[Fact]
		public void ReplacingASplitEdgeKeepsTheSenseOfAnInnerLoop()
		{
			Brep.Face face = new Brep.Face(new PlanarSurf(Plane.XY), new Brep.Loop(Enumerable.Range(0, 4).Select(i => new Brep.OrientedEdge(i)).ToArray(), false));

			face.ReplaceSplitEdges(new Dictionary<int, List<int>> { { 0, new List<int> { 4, 5 } } }, null, false);

			Assert.Equal(new[] { 4, 5, 1, 2, 3 }, face.Loops[0].Segments.Select(s => s.CurveIndex));
			Assert.False(face.Loops[0].Sense);
		}

		[Fact]
		public void SolidifierJoinsSixFacesIntoAClosedCube()
		{
			double[][] v = { new double[] { 0, 0, 0 }, new double[] { 1, 0, 0 }, new double[] { 1, 1, 0 }, new double[] { 0, 1, 0 }, new double[] { 0, 0, 1 }, new double[] { 1, 0, 1 }, new double[] { 1, 1, 1 }, new double[] { 0, 1, 1 } };
			var faces = new List<Surface> { Patch(v[0], v[3], v[2], v[1]), Patch(v[4], v[5], v[6], v[7]), Patch(v[0], v[1], v[5], v[4]), Patch(v[1], v[2], v[6], v[5]), Patch(v[2], v[3], v[7], v[6]), Patch(v[3], v[0], v[4], v[7]) };

			Solidifier solidifier = new Solidifier(faces);
			solidifier.DoWork();

			Brep cube = solidifier.Result;
			Assert.Equal(6, cube.Faces.Length);
			Assert.Equal(12, cube.Edges.Length);
			Assert.Equal(8, cube.Vertices.Length);
			Assert.True(cube.IsClosed);
		}

		[Fact]
		public void ComputeDistancesMeasuresPointsToASurface()
		{
			Surface top = Patch(new double[] { 0, 0, 1 }, new double[] { 1, 0, 1 }, new double[] { 1, 1, 1 }, new double[] { 0, 1, 1 });
			// One point above the square, one beside it on its plane.
			ComputeDistances job = new ComputeDistances(new List<Surface> { top }, new FastPointCloud(new float[] { 0.5f, 0.5f, 3, 2, 0.5f, 1 }));
			job.DoWork();

			Assert.Equal(2, job.Result[0], 6);
			Assert.Equal(1, job.Result[1], 6);
			Assert.Equal(1, job.Min, 6);
			Assert.Equal(2, job.Max, 6);
		}

		[Fact]
		public void NurbsCurveEvaluatesSplitsAndOffsets()
		{
			Curve arch = new Curve(2, new Point3D(0, 0, 0), new Point3D(1, 2, 0), new Point3D(2, 0, 0));

			Vector3D[] atMiddle = arch.Evaluate(0.5, 1);
			Assert.True(Point3D.AreEqual(new Point3D(1, 1, 0), atMiddle[0], 1e-12));
			Assert.True(Point3D.AreEqual(new Point3D(2, 0, 0), atMiddle[1], 1e-12));

			Assert.True(arch.SplitAt(0.5, out ICurve left, out ICurve right));
			Assert.True(Point3D.AreEqual(new Point3D(1, 1, 0), left.EndPoint, 1e-12));
			Assert.True(Point3D.AreEqual(new Point3D(1, 1, 0), right.StartPoint, 1e-12));
			Assert.Equal(arch.Length(), left.Length() + right.Length(), 6);
			Assert.Equal(left.Length(), right.Length(), 6);

			// Offset to the right of the direction of travel: each end moves along its normal.
			ICurve offset = arch.Offset(0.5, Vector3D.AxisZ).Single();
			double s = 0.5 / Math.Sqrt(5);
			Assert.True(Point3D.AreEqual(new Point3D(2 * s, -s, 0), offset.StartPoint, 1e-9), "got " + offset.StartPoint);
			Assert.True(Point3D.AreEqual(new Point3D(2 - 2 * s, -s, 0), offset.EndPoint, 1e-9), "got " + offset.EndPoint);
		}

		[Fact]
		public void UtilityExFindsLinesAndCirclesTangentToTwoCircles()
		{
			Circle c1 = new Circle(Point3D.Origin, 1), c2 = new Circle(new Point3D(4, 0, 0), 1);

			Line[] lines = UtilityEx.GetLinesTangentToTwoCircles(c1, c2);
			Assert.Equal(4, lines.Length);
			// Two crossing tangents of sqrt(4^2 - 2^2), two outer ones as long as the centres are apart.
			double[] lengths = lines.Select(l => l.Length()).OrderBy(x => x).ToArray();
			Assert.Equal(Math.Sqrt(12), lengths[0], 9);
			Assert.Equal(Math.Sqrt(12), lengths[1], 9);
			Assert.Equal(4, lengths[2], 9);
			Assert.Equal(4, lengths[3], 9);

			// Circles of radius 2 touching both from outside: centres 3 from each.
			Circle[] circles = UtilityEx.GetCirclesTangentToTwoCircles(c1, c2, 2, false);
			Assert.Equal(2, circles.Length);
			Assert.All(circles, c => Assert.Equal(3, Point3D.Distance(c.Center, c1.Center), 9));
			Assert.All(circles, c => Assert.Equal(3, Point3D.Distance(c.Center, c2.Center), 9));
		}

		[Fact]
		public void FemPlateSolvedByTheDirectThenTheIterativeSolverStretchesAlike()
		{
			// A plate 2 x 1, one Quad4 and two Tria3, pulled by 1000 at its right side, held at its left.
			Material steel = new Material("steel", System.Drawing.Color.Gray, 200000, 0.3, 250, 7.85e-9, 1.2e-5) { ElementType = elementType.PlaneStress, ElementThickness = 1 };
			Node[] nodes = { new Node(0, 0), new Node(1, 0), new Node(2, 0), new Node(0, 1), new Node(1, 1), new Node(2, 1) };
			FemMesh plate = new FemMesh(nodes, new List<Element> { new Quad4(0, 1, 4, 3, steel), new Tria3(1, 2, 5, steel), new Tria3(1, 5, 4, steel) });
			nodes[0].SetRestraint(true, true, false);
			nodes[3].SetRestraint(true, false, false);
			nodes[2].SetForce(500, 0, 0);
			nodes[5].SetForce(500, 0, 0);

			// Stress 1000, strain 1000 / 200000 over a length of 2; the height shrinks by 0.3 of the strain.
			foreach (SolverBase solver in new SolverBase[] { new DirectSolver(plate), new devDept.Eyeshot.Fem.Solver(plate) })
			{
				solver.DoWork();
				Node corner = (Node)plate.Vertices[5];
				Assert.Equal(0.01, corner.Unknowns[0][0], 9);
				Assert.Equal(-0.0015, corner.Unknowns[0][1], 9);
			}
		}

		[Fact]
		public void BeamSectionsTakeTheTorsionConstantOfTheirThinWalls()
		{
			// Each wall adds length times thickness cubed over 3: I 100 x 200, flanges 10, web 6 over 180;
			// T 100 x 120, flange 10, web 8 over 110.
			var i = new MaterialBeamI("i", System.Drawing.Color.Gray, 200000, 0.3, 250, 7.85e-9, 1.2e-5, 100, 200, 10, 6);
			var t = new MaterialBeamT("t", System.Drawing.Color.Gray, 200000, 0.3, 250, 7.85e-9, 1.2e-5, 100, 120, 10, 8);
			Assert.Equal((2 * 100 * 1000 + 180 * 216) / 3.0, i.TorsionK, 6);
			Assert.Equal((100 * 1000 + 110 * 512) / 3.0, t.TorsionK, 6);
		}

		[Fact]
		public void MesherStopsAtAHiddenString()
		{
			LinearPath square = new LinearPath(new Point3D(0, 0, 0), new Point3D(4, 0, 0), new Point3D(4, 4, 0), new Point3D(0, 4, 0), new Point3D(0, 0, 0));
			// Its settings constructor reads its smoothing text from StringTable first.
			NullReferenceException stop = Assert.Throws<NullReferenceException>(() => new Mesher(square, null, 1.0));
			AssertHiddenString(stop, "StringTable");
		}

		[Fact]
		public void DelaunayInsertsAPointIntoASquare()
		{
			var square = new List<Point3D> { new Point3D(0, 0), new Point3D(4, 0), new Point3D(4, 4), new Point3D(0, 4), new Point3D(0, 0) };
			new Delaunay(new List<Point3D> { new Point3D(1, 2) }, square, null).Triangulate(out Point3D[] vertices, out IndexTriangle[] triangles);

			Assert.Equal(5, vertices.Length);
			Assert.Equal(4, triangles.Length);
			Assert.All(triangles, t => Assert.Contains(4, new[] { t.V1, t.V2, t.V3 }));
			Assert.Equal(16, Area(vertices.Select(p => new Point2D(p.X, p.Y)).ToArray(), triangles), 9);
		}

		[Fact]
		public void EarClippingTriangulatesASquareWithAHole()
		{
			var outer = new List<Point2D> { new Point2D(0, 0), new Point2D(4, 0), new Point2D(4, 4), new Point2D(0, 4), new Point2D(0, 0) };
			var hole = new List<Point2D> { new Point2D(1, 1), new Point2D(3, 1), new Point2D(3, 3), new Point2D(1, 3), new Point2D(1, 1) };
			new EarClipping(outer, new List<IList<Point2D>> { hole }, true).Triangulate(out Point2D[] vertices, out IndexTriangle[] triangles);

			Assert.Equal(8, vertices.Length);
			Assert.Equal(8, triangles.Length);
			Assert.Equal(12, Area(vertices, triangles), 9);
		}

		[Fact]
		public void ConvexHullsLeaveOutInnerPoints()
		{
			var cube = new List<Point3D> { new Point3D(0, 0, 0), new Point3D(1, 0, 0), new Point3D(1, 1, 0), new Point3D(0, 1, 0), new Point3D(0, 0, 1), new Point3D(1, 0, 1), new Point3D(1, 1, 1), new Point3D(0, 1, 1), new Point3D(0.5, 0.5, 0.5) };
			UtilityEx.ConvexHull(cube, 0, out Point3D[] vertices, out IndexTriangle[] triangles, true, true);
			Assert.Equal(8, vertices.Length);
			Assert.Equal(12, triangles.Length);

			var points = new List<Point2D> { new Point2D(0, 0), new Point2D(2, 0), new Point2D(1, 1), new Point2D(2, 2), new Point2D(0, 2), new Point2D(1, 3) };
			Point2D[] hull = UtilityEx.ConvexHull2D(points, false);
			Assert.Equal(new[] { (0.0, 0.0), (2.0, 0.0), (2.0, 2.0), (1.0, 3.0), (0.0, 2.0) }, hull.Select(p => (p.X, p.Y)));
		}
	}
#pragma warning restore CS0618
}
