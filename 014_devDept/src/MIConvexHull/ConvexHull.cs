using System;
using System.Collections.Generic;
using System.Linq;

namespace MIConvexHull
{
	/// <summary>
	/// Settings of the hull computation.
	/// </summary>
	public class ConvexHullComputationConfig
	{
		/// <summary>
		/// Distance below which a point counts as lying on a face (or, in 2D, on an edge line).
		/// </summary>
		public double PlaneDistanceTolerance { get; set; } = 1e-10;

		public PointTranslationType PointTranslationType { get; set; }
	}

	/// <summary>
	/// A point given to the hull: its coordinates and the index it had in the caller's list.
	/// </summary>
	public class DefaultVertex
	{
		public double[] Position { get; set; }

		public int OriginaryVertex { get; set; }
	}

	/// <summary>
	/// A hull face: an edge in 2D, a triangle in 3D. Adjacency[i] is the face across from Vertices[i];
	/// Normal points out of the hull.
	/// </summary>
	public class DefaultConvexFace<TVertex> where TVertex : DefaultVertex
	{
		public TVertex[] Vertices { get; set; }

		public DefaultConvexFace<TVertex>[] Adjacency { get; set; }

		public double[] Normal { get; set; }
	}

	public class ConvexHull<TVertex, TFace> where TVertex : DefaultVertex where TFace : DefaultConvexFace<TVertex>
	{
		public IEnumerable<TVertex> Points { get; internal set; }

		public IEnumerable<TFace> Faces { get; internal set; }
	}

	public enum ConvexHullCreationResultOutcome
	{
		Success,
		NotEnoughVerticesForDimension,
		DegenerateData,
		DimensionNotSupported
	}

	public class ConvexHullCreationResult<TVertex, TFace> where TVertex : DefaultVertex where TFace : DefaultConvexFace<TVertex>
	{
		/// <summary>
		/// The hull, or null when none could be built (see Outcome).
		/// </summary>
		public ConvexHull<TVertex, TFace> Result { get; internal set; }

		public ConvexHullCreationResultOutcome Outcome { get; internal set; }

		public string ErrorMessage { get; internal set; }
	}

	/// <summary>
	/// Convex hull of points in 2D (monotone chain) or 3D (incremental hull).
	/// </summary>
	public static class ConvexHull
	{
		public static ConvexHullCreationResult<TVertex, DefaultConvexFace<TVertex>> Create<TVertex>(IList<TVertex> data, double tolerance = 1e-10) where TVertex : DefaultVertex
		{
			return Create<TVertex, DefaultConvexFace<TVertex>>(data, tolerance);
		}

		public static ConvexHullCreationResult<TVertex, TFace> Create<TVertex, TFace>(IList<TVertex> data, double tolerance = 1e-10) where TVertex : DefaultVertex where TFace : DefaultConvexFace<TVertex>, new()
		{
			var result = new ConvexHullCreationResult<TVertex, TFace>();
			int dimension = data == null || data.Count == 0 ? 0 : data[0].Position.Length;
			if (dimension == 2)
				result.Result = Hull2D<TVertex, TFace>(data, tolerance);
			else if (dimension == 3)
				result.Result = Hull3D<TVertex, TFace>(data, tolerance);
			else
			{
				result.Outcome = dimension == 0 ? ConvexHullCreationResultOutcome.NotEnoughVerticesForDimension : ConvexHullCreationResultOutcome.DimensionNotSupported;
				result.ErrorMessage = "Only 2D and 3D points are supported.";
				return result;
			}
			if (result.Result == null)
			{
				result.Outcome = data.Count <= dimension ? ConvexHullCreationResultOutcome.NotEnoughVerticesForDimension : ConvexHullCreationResultOutcome.DegenerateData;
				result.ErrorMessage = "The points do not span the space.";
			}
			return result;
		}

		static double Cross2D(double[] o, double[] a, double[] b)
		{
			return (a[0] - o[0]) * (b[1] - o[1]) - (a[1] - o[1]) * (b[0] - o[0]);
		}

		static ConvexHull<TVertex, TFace> Hull2D<TVertex, TFace>(IList<TVertex> data, double tolerance) where TVertex : DefaultVertex where TFace : DefaultConvexFace<TVertex>, new()
		{
			var sorted = data.OrderBy(v => v.Position[0]).ThenBy(v => v.Position[1]).ToList();
			var hull = new List<TVertex>();
			// Lower then upper chain, counter-clockwise; points on an edge line are left out.
			for (int pass = 0; pass < 2; pass++)
			{
				int start = hull.Count;
				foreach (TVertex v in sorted)
				{
					while (hull.Count >= start + 2 && Cross2D(hull[hull.Count - 2].Position, hull[hull.Count - 1].Position, v.Position) <= tolerance * Distance(hull[hull.Count - 2].Position, v.Position))
						hull.RemoveAt(hull.Count - 1);
					hull.Add(v);
				}
				hull.RemoveAt(hull.Count - 1);
				sorted.Reverse();
			}
			if (hull.Count < 3)
				return null;

			int n = hull.Count;
			var faces = new TFace[n];
			for (int i = 0; i < n; i++)
			{
				double[] a = hull[i].Position, b = hull[(i + 1) % n].Position;
				double dx = b[0] - a[0], dy = b[1] - a[1], length = Math.Sqrt(dx * dx + dy * dy);
				faces[i] = new TFace { Vertices = new[] { hull[i], hull[(i + 1) % n] }, Normal = new[] { dy / length, -dx / length } };
			}
			for (int i = 0; i < n; i++)
				faces[i].Adjacency = new DefaultConvexFace<TVertex>[] { faces[(i + 1) % n], faces[(i + n - 1) % n] };
			return new ConvexHull<TVertex, TFace> { Points = hull, Faces = faces };
		}

		static double Distance(double[] a, double[] b)
		{
			double sum = 0;
			for (int i = 0; i < a.Length; i++)
				sum += (a[i] - b[i]) * (a[i] - b[i]);
			return Math.Sqrt(sum);
		}

		static double[] Sub(double[] a, double[] b)
		{
			return new[] { a[0] - b[0], a[1] - b[1], a[2] - b[2] };
		}

		static double[] Cross(double[] a, double[] b)
		{
			return new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
		}

		static double Dot(double[] a, double[] b)
		{
			return a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
		}

		static double Length(double[] a)
		{
			return Math.Sqrt(Dot(a, a));
		}

		static ConvexHull<TVertex, TFace> Hull3D<TVertex, TFace>(IList<TVertex> data, double tolerance) where TVertex : DefaultVertex where TFace : DefaultConvexFace<TVertex>, new()
		{
			if (data.Count < 4)
				return null;
			double[][] p = data.Select(v => v.Position).ToArray();

			// Starting tetrahedron: the point farthest from the first, then from their line, then from
			// their plane.
			int i0 = 0;
			int i1 = Enumerable.Range(0, p.Length).OrderByDescending(i => Distance(p[i], p[i0])).First();
			double[] axis = Sub(p[i1], p[i0]);
			if (Length(axis) <= tolerance)
				return null;
			int i2 = Enumerable.Range(0, p.Length).OrderByDescending(i => Length(Cross(axis, Sub(p[i], p[i0])))).First();
			double[] normal = Cross(axis, Sub(p[i2], p[i0]));
			if (Length(normal) <= tolerance * Length(axis))
				return null;
			int i3 = Enumerable.Range(0, p.Length).OrderByDescending(i => Math.Abs(Dot(normal, Sub(p[i], p[i0])))).First();
			if (Math.Abs(Dot(normal, Sub(p[i3], p[i0]))) / Length(normal) <= tolerance)
				return null;

			double[] inside = new double[3];
			foreach (int i in new[] { i0, i1, i2, i3 })
				for (int k = 0; k < 3; k++)
					inside[k] += p[i][k] / 4;

			var faces = new List<int[]>();
			Action<int, int, int> addFace = (a, b, c) =>
			{
				double[] n = Cross(Sub(p[b], p[a]), Sub(p[c], p[a]));
				faces.Add(Dot(n, Sub(p[a], inside)) >= 0 ? new[] { a, b, c } : new[] { a, c, b });
			};
			addFace(i0, i1, i2);
			addFace(i0, i1, i3);
			addFace(i0, i2, i3);
			addFace(i1, i2, i3);

			for (int i = 0; i < p.Length; i++)
			{
				if (i == i0 || i == i1 || i == i2 || i == i3)
					continue;
				var visible = new List<int[]>();
				foreach (int[] f in faces)
				{
					double[] n = Cross(Sub(p[f[1]], p[f[0]]), Sub(p[f[2]], p[f[0]]));
					if (Dot(n, Sub(p[i], p[f[0]])) > tolerance * Length(n))
						visible.Add(f);
				}
				if (visible.Count == 0)
					continue;
				// The horizon: edges of visible faces whose other side is not visible.
				var visibleEdges = new HashSet<long>();
				foreach (int[] f in visible)
					for (int k = 0; k < 3; k++)
						visibleEdges.Add(EdgeKey(f[k], f[(k + 1) % 3]));
				foreach (int[] f in visible)
					faces.Remove(f);
				foreach (int[] f in visible)
					for (int k = 0; k < 3; k++)
					{
						int a = f[k], b = f[(k + 1) % 3];
						if (!visibleEdges.Contains(EdgeKey(b, a)))
							faces.Add(new[] { a, b, i });
					}
			}

			var points = new List<TVertex>();
			var seen = new HashSet<int>();
			var result = new List<TFace>();
			var byEdge = new Dictionary<long, TFace>();
			foreach (int[] f in faces)
			{
				foreach (int v in f)
					if (seen.Add(v))
						points.Add(data[v]);
				double[] n = Cross(Sub(p[f[1]], p[f[0]]), Sub(p[f[2]], p[f[0]]));
				double length = Length(n);
				var face = new TFace { Vertices = new[] { data[f[0]], data[f[1]], data[f[2]] }, Normal = new[] { n[0] / length, n[1] / length, n[2] / length } };
				result.Add(face);
				for (int k = 0; k < 3; k++)
					byEdge[EdgeKey(f[k], f[(k + 1) % 3])] = face;
			}
			for (int j = 0; j < faces.Count; j++)
			{
				int[] f = faces[j];
				var adjacency = new DefaultConvexFace<TVertex>[3];
				// The face across from vertex k shares the edge of the other two, walked the other way.
				for (int k = 0; k < 3; k++)
					adjacency[k] = byEdge[EdgeKey(f[(k + 2) % 3], f[(k + 1) % 3])];
				result[j].Adjacency = adjacency;
			}
			return new ConvexHull<TVertex, TFace> { Points = points, Faces = result };
		}

		static long EdgeKey(int from, int to)
		{
			return ((long)from << 32) | (uint)to;
		}
	}
}
