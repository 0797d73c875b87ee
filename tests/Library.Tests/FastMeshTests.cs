using devDept.Eyeshot.Entities;
using Xunit;

namespace Library.Tests
{
	public class FastMeshTests
	{
		[Fact]
		public void MergeShiftsIndicesAndGrowsTheBoxWhileTheCloneStaysApart()
		{
			FastMesh a = new FastMesh(new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 }, new int[] { 0, 1, 2 }, new float[] { 0, 0, 1, 0, 0, 1, 0, 0, 1 }, false);
			FastMesh b = new FastMesh(new float[] { 5, 5, 5, 6, 5, 5, 5, 6, 5 }, new int[] { 0, 1, 2 }, new float[] { 0, 0, 1, 0, 0, 1, 0, 0, 1 }, false);

			FastMesh merged = (FastMesh)a.Clone();
			merged.MergeWith(b);

			Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, merged.TriangleArray);
			Assert.Equal(18, merged.PointArray.Length);
			Assert.Equal(9, a.PointArray.Length);
			Assert.Equal(6, merged.BoxMax.X, 6);
			Assert.Equal(5, merged.BoxMax.Z, 6);

			// A move shifts the points and the box but leaves the normals.
			a.Translate(0, 0, 2);
			Assert.Equal(2, a.GetPoints()[1].Z, 6);
			Assert.Equal(2, a.BoxMin.Z, 6);
			Assert.Equal(1, a.NormalArray[2], 6);
			Assert.Equal(2, a.GetTriangles()[0].V3);
		}

		[Fact]
		public void FlipReversesNormalsAndWindingOfUnindexedTriangles()
		{
			FastMesh m = new FastMesh(new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 }, (int[])null, new float[] { 0, 0, 1, 0, 0, 1, 0, 0, 1 }, new float[] { 0, 0, 1, 0, 0, 1 }, false);

			m.FlipNormal();

			Assert.Equal(new float[] { 0, 0, 0, 0, 1, 0, 1, 0, 0 }, m.PointArray);
			Assert.Equal(new float[] { 0, 0, -1, 0, 0, -1, 0, 0, -1 }, m.NormalArray);
			Assert.Equal(new float[] { 0, 0, 0, 1, 1, 0 }, m.TextureCoordsArray);
		}

		[Fact]
		public void MergedMeshKeepsEachPartsNormalsAtItsOwnVertices()
		{
			// The first part has no normals, the second has; its normals belong to vertices 3 to 5.
			FastMesh bare = new FastMesh(new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 }, new int[] { 0, 1, 2 }, null, false);
			FastMesh lit = new FastMesh(new float[] { 5, 5, 5, 6, 5, 5, 5, 6, 5 }, new int[] { 0, 1, 2 }, new float[] { 0, 0, 1, 0, 0, 1, 0, 0, 1 }, false);
			TriangleMeshBuilder builder = new TriangleMeshBuilder(new System.Collections.Generic.List<ColorItem> { new ColorItem(null, bare), new ColorItem(null, lit) }, null);
			Assert.Equal(new float[] { 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 1, 0, 0, 1 }, builder.BuildVbo().normals);
		}
	}
}
