using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Milling;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using Xunit;

namespace Library.Tests
{
	// Each milling job on a 20 x 20 square pocket at (0,0)-(20,20), flat end mills.
	public class ToolpathTests
	{
		static LinearPath Square()
		{
			return new LinearPath(new Point3D(0, 0, 0), new Point3D(20, 0, 0), new Point3D(20, 20, 0), new Point3D(0, 20, 0), new Point3D(0, 0, 0));
		}

		static Setup WithStock()
		{
			return new Setup { Stock = new Stock(new Point3D(-10, -10, -5), new Point3D(30, 30, 0)) };
		}

		// Horizontal straight cuts (G01) of a toolpath.
		static List<Toolpath.Motion> FlatCuts(Toolpath path)
		{
			return path.MotionList.Where(m => m.Type == motionType.G01 && m is Toolpath.LinearMotion && Math.Abs(m.StartPoint.Z - m.EndPoint.Z) < 1e-9).ToList();
		}

		// How far a point is from the square's centre, along X or Y (10 on the square itself).
		static double FromCentre(Point3D p)
		{
			return Math.Max(Math.Abs(p.X - 10), Math.Abs(p.Y - 10));
		}

		// The job stops in its own DoWork, at a hidden string whose lookup finds no resource stream.
		static void AssertStopsAtHiddenString(Machining job)
		{
			NullReferenceException stop = Assert.Throws<NullReferenceException>(() => job.DoWork());
			StackFrame[] frames = new StackTrace(stop).GetFrames();
			Assert.Equal("StringResources", frames[0].GetMethod().DeclaringType.FullName.Split('+')[0]);
			Assert.Equal(job.GetType(), frames.First(f => f.GetMethod().DeclaringType.FullName.Split('+')[0] != "StringResources").GetMethod().DeclaringType);
			Assert.Null(job.Result);
		}

		[Fact]
		public void Contour2DRunsRoundTheSquareOneToolRadiusOutAtEachLevel()
		{
			Contour2D job = new Contour2D(new Setup(), new EndMill(4), new Geometry2D(Square()), new Interval(-5, 0), 2.5);
			job.DoWork();

			// Two levels 2.5 apart; at each the cutter centre goes round the square grown by the
			// radius 2 (sides of 24), reached and left by circular leads of that radius.
			List<Toolpath.Motion> ring = FlatCuts(job.Result).Where(m => Math.Abs(FromCentre(m.StartPoint) - 12) < 1e-6 && Math.Abs(FromCentre(m.EndPoint) - 12) < 1e-6).ToList();
			Assert.Equal(new[] { -2.5, -5 }, ring.Select(m => m.StartPoint.Z).Distinct());
			Assert.Equal(96, ring.Where(m => m.StartPoint.Z == -5).Sum(m => m.StartPoint.DistanceTo(m.EndPoint)), 6);
			Assert.Equal(2, job.Result.MotionList.Count(m => m is Toolpath.CircularMotion && m.StartPoint.Z == -2.5));

			// Nothing below the top cuts into the part.
			Assert.All(job.Result.MotionList.Where(m => m.EndPoint.Z < 0), m => Assert.True(FromCentre(m.EndPoint) >= 12 - 1e-6));
		}

		[Fact]
		public void HelixRampEntersAtItsAngle()
		{
			Contour2D job = new Contour2D(new Setup(), new EndMill(4), new Geometry2D(Square()), new Interval(-5, 0), 2.5);
			job.Ramp = new HelixRamp(1, 5 * Math.PI / 180, 0.5);
			job.DoWork();

			// The ramp runs from its clearance (0.5) above the top down to the first level (-2.5):
			// a drop of 3 at 5 degrees, 3 / tan(5) = 34.3 along the helix.
			List<Toolpath.Motion> ramp = job.Result.MotionList.Where(m => m.Type == motionType.G01 && m.StartPoint.Z > m.EndPoint.Z + 1e-9 && m.StartPoint.Z <= 0.5 + 1e-9 && m.EndPoint.Z >= -2.5 - 1e-9).ToList();
			Assert.Equal(0.5, ramp.First().StartPoint.Z, 9);
			Assert.Equal(-2.5, ramp.Last().EndPoint.Z, 9);
			double run = ramp.Sum(m => Math.Sqrt(Math.Pow(m.EndPoint.X - m.StartPoint.X, 2) + Math.Pow(m.EndPoint.Y - m.StartPoint.Y, 2)));
			Assert.Equal(3 / Math.Tan(5 * Math.PI / 180), run, 0);
		}

		[Fact]
		public void Face2DZigzagsAcrossTheStockOneStepApart()
		{
			Face2D job = new Face2D(new EndMill(10), new Setup { Stock = new Stock(new Point3D(0, 0, -5), new Point3D(20, 20, 0)) }, 0, 5, 0, 1);
			job.DoWork();

			// Four passes along X at Y = 2.5, 7.5, 12.5 and 17.5, joined at alternate ends: 4 x 20 + 3 x 5.
			List<Toolpath.Motion> cuts = FlatCuts(job.Result);
			Assert.Equal(new[] { 2.5, 7.5, 12.5, 17.5 }, cuts.Where(m => m.StartPoint.Y == m.EndPoint.Y).Select(m => m.StartPoint.Y));
			Assert.Equal(95, cuts.Sum(m => m.StartPoint.DistanceTo(m.EndPoint)), 9);
			Assert.All(cuts, m => Assert.Equal(0, m.StartPoint.Z));
		}

		[Fact]
		public void Pocket2DStopsAtAHiddenString()
		{
			// The work areas are made; the text handed with them to the pass builder is a hidden string.
			AssertStopsAtHiddenString(new Pocket2D(WithStock(), new EndMill(4), new Geometry2D(Square()), new Interval(-5, 0), 2.5, 2));
		}

		[Fact]
		public void Clearing2DStopsAtAHiddenString()
		{
			AssertStopsAtHiddenString(new Clearing2D(WithStock(), new EndMill(4), new Geometry2D(Square()), new Interval(-5, 0), 2, 2.5));
		}

		[Fact]
		public void ThreeDJobsStopAtMeshTypeInitializer()
		{
			// Pocket3D, Clearing3D and Parallel3D work on a Geometry3D of meshes; Mesh's type
			// initializer reads a hidden string, so the pocket's floor cannot be made.
			List<Point3D> floor = new List<Point3D> { new Point3D(0, 0, -5), new Point3D(20, 0, -5), new Point3D(20, 20, -5), new Point3D(0, 20, -5) };
			TypeInitializationException stop = Assert.Throws<TypeInitializationException>(() => new Geometry3D(new Mesh(floor, new[] { new IndexTriangle(0, 1, 2), new IndexTriangle(0, 2, 3) })));
			Assert.Equal(typeof(Mesh).FullName, stop.TypeName);
			Assert.IsType<NullReferenceException>(stop.InnerException);
			Assert.Contains(new StackTrace(stop.InnerException).GetFrames(), f => f.GetMethod().DeclaringType.FullName.Split('+')[0] == "StringResources");
		}

		[Fact]
		public void ReadGCodeStopsAtAHiddenString()
		{
			string path = Path.Combine(Path.GetTempPath(), "toolpath-" + Guid.NewGuid().ToString("N") + ".nc");
			File.WriteAllText(path, "G90 G21\nG00 X0 Y0 Z5\nG01 Z-1 F100\nG01 X20 Y0\nG01 X20 Y20\nM30\n");
			try
			{
				ReadGCode reader = new ReadGCode(path);
				reader.DoWork();

				// The default machine's words are hidden strings: the reader logs the lookup's
				// failure and makes no entities.
				Assert.False(reader.Result);
				Assert.Null(reader.Entities);
				Assert.StartsWith("Object reference not set to an instance of an object", reader.Log);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void ACopiedOpenPassStillReportsACrossingPath()
		{
			// An open pass built to report crossings, and a path across its first side.
			ClosedPointChain pass = new ClosedPointChain(new[] { new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(10, 10, 0) }, true);
			Point3D[] across = { new Point3D(5, -5, 0), new Point3D(5, 5, 0) };
			Assert.True(pass.IntersectsPath(across));
			Assert.True(((ClosedPointChain)pass.Clone()).IntersectsPath(across));
		}
	}
}
