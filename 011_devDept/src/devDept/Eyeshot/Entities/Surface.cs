using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Entity representing a NURBS surface: a degree, knot vector and count of control points in
	/// each of the U and V directions, and a grid of weighted control points.
	/// </summary>
	/// <remarks>The U degree and knots are the ones of <see cref="NurbsBase"/>.</remarks>
	[Serializable]
	public partial class Surface : NurbsBase, ICloneable
	{
		/// <summary>Degree in the V direction.</summary>
		internal int aejd;

		/// <summary>Knot vector in the V direction.</summary>
		internal double[] aejb;

		/// <summary>Weighted control points, [U index, V index].</summary>
		internal Point4D[,] aejc;

		/// <summary>Trimming loops in the (u, v) plane; null until set or first asked for.</summary>
		private Region trimming;

		/// <summary>
		/// A surface together with its copy whose domains are [0, 1] in both directions, and the
		/// domains the copy was mapped from.
		/// </summary>
		public partial struct ReparamState
		{
			public Surface OriginalSurface;
			public Surface ReparametrizedSurface;
			public Interval UInterval;
			public Interval VInterval;
			public bool transposed;
			public bool reversed;

			/// <summary>The analytic form of the face the surface belongs to.</summary>
			public AnalyticSurf AnalyticSurface;
		}

		/// <summary>
		/// Initializes a new instance from the degrees, knot vectors and control points of both
		/// directions. The arrays are kept, not copied.
		/// </summary>
		public Surface(int degreeU, double[] knotVectorU, int degreeV, double[] knotVectorV, Point4D[,] controlPoints) : base(entityNatureType.Surface)
		{
			degree = degreeU;
			adkd = knotVectorU;
			aejd = degreeV;
			aejb = knotVectorV;
			aejc = controlPoints;
		}

		/// <summary>
		/// Initializes a new instance copying the data of another surface.
		/// </summary>
		protected Surface(Surface another) : base(another)
		{
			aejd = another.aejd;
			aejb = (double[])another.aejb?.Clone();
			if (another.aejc != null)
			{
				aejc = new Point4D[another.aejc.GetLength(0), another.aejc.GetLength(1)];
				for (int i = 0; i < aejc.GetLength(0); i++)
					for (int j = 0; j < aejc.GetLength(1); j++)
						aejc[i, j] = (Point4D)another.aejc[i, j].Clone();
			}
			trimming = (Region)another.trimming?.Clone();
		}

		/// <summary>Degree in the U direction.</summary>
		public int DegreeU => degree;

		/// <summary>Degree in the V direction.</summary>
		public int DegreeV => aejd;

		/// <summary>Knot vector in the U direction.</summary>
		public double[] KnotVectorU => adkd;

		/// <summary>Knot vector in the V direction.</summary>
		public double[] KnotVectorV => aejb;

		/// <summary>Weighted control points, [U index, V index].</summary>
		public Point4D[,] ControlPoints => aejc;

		/// <summary>Parameter domain in the U direction.</summary>
		public Interval DomainU => new Interval(adkd[degree], adkd[adkd.Length - degree - 1]);

		/// <summary>Parameter domain in the V direction.</summary>
		public Interval DomainV => new Interval(aejb[aejd], aejb[aejb.Length - aejd - 1]);

		/// <summary>Index of the last control point in the U direction.</summary>
		internal int LastIndexU() => aejc.GetLength(0) - 1;

		/// <summary>Index of the last control point in the V direction.</summary>
		internal int LastIndexV() => aejc.GetLength(1) - 1;

		/// <summary>Count of control points in the U direction.</summary>
		internal int CountU() => aejc.GetLength(0);

		/// <summary>Count of control points in the V direction.</summary>
		internal int CountV() => aejc.GetLength(1);

		/// <summary>
		/// Sets the degrees and makes new, empty arrays for countU x countV control points and the
		/// knot vectors that go with them.
		/// </summary>
		internal void Resize(int countU, int countV, int degreeU, int degreeV)
		{
			degree = degreeU;
			aejd = degreeV;
			aejc = new Point4D[countU, countV];
			adkd = new double[countU + degreeU + 1];
			aejb = new double[countV + degreeV + 1];
		}

		/// <summary>
		/// Finds the parameters (u, v) of the surface point nearest to p (<see cref="PointInversion(Point3D, double, out double, out double)"/>).
		/// True when that point is within tol of p.
		/// </summary>
		public bool Project(Point3D p, double tol, bool flag, out double u, out double v)
		{
			return PointInversion(p, tol, out u, out v);
		}

		/// <summary>
		/// The point of the surface at (u, v), by the B-spline basis of both directions on the
		/// weighted control points (The NURBS Book, A4.3).
		/// </summary>
		public Point3D PointAt(double u, double v)
		{
			int spanU = KnotVectorExtender.FindSpan(adkd, LastIndexU(), degree, u);
			int spanV = KnotVectorExtender.FindSpan(aejb, LastIndexV(), aejd, v);
			double[] nu = KnotVectorExtender.BasisFuns(adkd, spanU, u, degree);
			double[] nv = KnotVectorExtender.BasisFuns(aejb, spanV, v, aejd);

			double x = 0, y = 0, z = 0, w = 0;
			for (int l = 0; l <= aejd; l++)
			{
				double tx = 0, ty = 0, tz = 0, tw = 0;
				for (int k = 0; k <= degree; k++)
				{
					Point4D p = aejc[spanU - degree + k, spanV - aejd + l];
					tx += nu[k] * p.X;
					ty += nu[k] * p.Y;
					tz += nu[k] * p.Z;
					tw += nu[k] * p.W;
				}
				x += nv[l] * tx;
				y += nv[l] * ty;
				z += nv[l] * tz;
				w += nv[l] * tw;
			}
			return new Point3D(x / w, y / w, z / w);
		}

		/// <summary>The size of the box of the control points.</summary>
		public Size3D GetControlBoxSize()
		{
			ControlBoundingBox(out Point3D min, out Point3D max);
			return new Size3D(min, max);
		}

		/// <summary>The box of the control points, which holds the whole surface.</summary>
		public override void ControlBoundingBox(out Point3D min, out Point3D max)
		{
			min = new Point3D(double.MaxValue, double.MaxValue, double.MaxValue);
			max = new Point3D(double.MinValue, double.MinValue, double.MinValue);
			foreach (Point4D cp in aejc)
			{
				Point3D p = cp.Euclid;
				min = new Point3D(Math.Min(min.X, p.X), Math.Min(min.Y, p.Y), Math.Min(min.Z, p.Z));
				max = new Point3D(Math.Max(max.X, p.X), Math.Max(max.Y, p.Y), Math.Max(max.Z, p.Z));
			}
		}

		/// <summary>Transforms the control points, then the rest of the entity.</summary>
		public override void TransformBy(Transformation xform)
		{
			foreach (Point4D cp in aejc)
				cp.TransformBy(xform);
			base.TransformBy(xform);
		}

		public override devDept.Serialization.EntitySurrogate ConvertToSurrogate()
		{
			return new devDept.Serialization.SurfaceSurrogate(this);
		}

		/// <inheritdoc />
		public override object Clone()
		{
			return new Surface(this);
		}

		/// <summary>
		/// Makes a copy of surface whose knot vectors (and trimming loops) run over [0, 1] in both
		/// directions, and gives back the domains they ran over before.
		/// </summary>
		public static void Reparametrize(Surface surface, out Interval domainU, out Interval domainV, out Surface reparametrized)
		{
			domainU = surface.DomainU;
			domainV = surface.DomainV;
			reparametrized = (Surface)surface.Clone();
			Normalize(reparametrized.adkd, domainU);
			Normalize(reparametrized.aejb, domainV);
			// The trimming loops go along with the parameter square (the XY plane of the region stays).
			if (reparametrized.trimming != null)
			{
				Transformation map = new Scaling(1.0 / domainU.Length, 1.0 / domainV.Length, 1) * new Translation(-domainU.t0, -domainV.t0, 0);
				foreach (ICurve contour in reparametrized.trimming.ContourList)
					((Entity)contour).TransformBy(map);
			}
		}

		private static void Normalize(double[] knots, Interval domain)
		{
			KnotVectorExtender.Offset(knots, -domain.t0);
			KnotVectorExtender.Scale(knots, 1.0 / domain.Length);
		}

		/// <summary>
		/// A bilinear planar surface on plane that covers the box (min, max) seen along the plane
		/// normal, so every crossing of the plane with what the box holds lies on it.
		/// </summary>
		public static Surface CreateTrimmedSurface(Plane plane, Point3D min, Point3D max)
		{
			double uMin = double.MaxValue, vMin = double.MaxValue, uMax = double.MinValue, vMax = double.MinValue;
			for (int i = 0; i < 8; i++)
			{
				Point3D corner = new Point3D((i & 1) == 0 ? min.X : max.X, (i & 2) == 0 ? min.Y : max.Y, (i & 4) == 0 ? min.Z : max.Z);
				Point2D uv = plane.Project(corner);
				uMin = Math.Min(uMin, uv.X);
				uMax = Math.Max(uMax, uv.X);
				vMin = Math.Min(vMin, uv.Y);
				vMax = Math.Max(vMax, uv.Y);
			}

			Point4D[,] controlPoints = new Point4D[2, 2];
			controlPoints[0, 0] = new Point4D(plane.PointAt(uMin, vMin));
			controlPoints[1, 0] = new Point4D(plane.PointAt(uMax, vMin));
			controlPoints[0, 1] = new Point4D(plane.PointAt(uMin, vMax));
			controlPoints[1, 1] = new Point4D(plane.PointAt(uMax, vMax));
			return new Surface(1, new double[] { 0, 0, 1, 1 }, 1, new double[] { 0, 0, 1, 1 }, controlPoints);
		}
	}
}
