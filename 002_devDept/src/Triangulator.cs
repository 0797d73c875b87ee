/*
 * All three overloads forward the list and tolerance unchanged to SequenceHolder's gzj. The second
 * overload fixes the face type to bzt. The third first wraps each double array in a new ng through
 * gme and builds a list before calling gzj.
 */
using System.Collections.Generic;
using System.Linq;

internal static class PointSetTriangulator
{
	public static bta<TVertex, TFace> Triangulate<TVertex, TFace>(IList<TVertex> vertices, double tolerance) where TVertex : IDoubleArraySource where TFace : ArrayStorageBase<TVertex, TFace>, new()
	{
		return SequenceHolder<TVertex, TFace>.gzj(vertices, tolerance);
	}

	public static bta<TVertex, bzt<TVertex>> Triangulate<TVertex>(IList<TVertex> vertices, double tolerance) where TVertex : IDoubleArraySource
	{
		return SequenceHolder<TVertex, bzt<TVertex>>.gzj(vertices, tolerance);
	}

	public static bta<ng, bzt<ng>> Triangulate(IList<double[]> points, double eps)
	{
		return SequenceHolder<ng, bzt<ng>>.gzj(points.Select((double[] p) =>
		{
			ng vertex = new ng();
			vertex.gme(p);
			return vertex;
		}).ToList(), eps);
	}
}
