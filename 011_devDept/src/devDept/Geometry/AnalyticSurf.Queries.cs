using System;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	public abstract partial class AnalyticSurf
	{
		/// <summary>Moves, turns or scales the surface.</summary>
		public abstract void TransformBy(Transformation xform);

		/// <summary>
		/// The unit normal at the point of the surface nearest to point, and the derivative
		/// directions there; the normal is dirU x dirV.
		/// </summary>
		public abstract Vector3D Normal(Point3D point, out Vector3D dirU, out Vector3D dirV);

		/// <summary>True when the surface closes on itself, so its parameter wraps across a seam.</summary>
		public virtual bool HasSeam => false;

		/// <summary>Count of the seams the surface has (see <see cref="LiesOn"/>).</summary>
		internal virtual int SeamCount => 0;

		/// <summary>True when point lies, within tolerance, on the seam numbered index.</summary>
		internal virtual bool IsOnSeam(Point3D point, int index, double tolerance) => false;

		/// <summary>
		/// True when the points lie, within tolerance, on one isocurve of the family numbered
		/// index (the family the seam of that number belongs to).
		/// </summary>
		internal virtual bool AreOnIsocurve(Point3D[] points, int index, double tolerance) => false;

		/// <summary>Length the tolerance of the seam tests is relative to.</summary>
		internal virtual double Size => 1.0;

		/// <summary>
		/// True when curve runs on a seam of the surface (five points of it within 1e-6 of the
		/// surface size); seamIndex is the number of that seam, -1 when none.
		/// </summary>
		public bool LiesOn(ICurve curve, out int seamIndex)
		{
			Point3D[] points = Samples(curve);
			double tolerance = 1e-6 * Math.Max(1.0, Size);
			for (seamIndex = 0; seamIndex < SeamCount; seamIndex++)
			{
				bool onSeam = true;
				foreach (Point3D p in points)
				{
					if (!IsOnSeam(p, seamIndex, tolerance))
					{
						onSeam = false;
						break;
					}
				}
				if (onSeam)
					return true;
			}
			seamIndex = -1;
			return false;
		}

		/// <summary>
		/// True when curve runs along an isocurve of the same family as a seam (a line along the
		/// axis of a cylinder, a meridian of a surface of revolution ...), so the seam could be
		/// moved onto it; index is the number of that family, -1 when none.
		/// </summary>
		public bool LiesAt(ICurve curve, out int index)
		{
			Point3D[] points = Samples(curve);
			double tolerance = 1e-6 * Math.Max(1.0, Size);
			for (index = 0; index < SeamCount; index++)
				if (AreOnIsocurve(points, index, tolerance))
					return true;
			index = -1;
			return false;
		}

		/// <summary>The seam test of <see cref="LiesOn"/>, under its short name.</summary>
		internal bool LiesOnSeam(ICurve curve, out int seamIndex) => LiesOn(curve, out seamIndex);

		/// <summary>The isocurve test of <see cref="LiesAt"/>, under its short name.</summary>
		internal bool LiesAlongIsocurve(ICurve curve, out int index) => LiesAt(curve, out index);

		private static Point3D[] Samples(ICurve curve)
		{
			Interval domain = curve.Domain;
			Point3D[] points = new Point3D[5];
			for (int i = 0; i < points.Length; i++)
				points[i] = curve.PointAt(domain.t0 + domain.Length * i / 4);
			return points;
		}
	}

	public partial class PlanarSurf
	{
		/// <summary>Coordinates of p in the frame: along X, Y and Z.</summary>
		internal void Local(Point3D p, out double x, out double y, out double z)
		{
			Vector3D d = new Vector3D(Plane.Origin, p);
			x = Vector3D.Dot(d, Plane.AxisX);
			y = Vector3D.Dot(d, Plane.AxisY);
			z = Vector3D.Dot(d, Plane.AxisZ);
		}

		/// <summary>Unit vector from the axis towards p, square to the axis (the X axis on the axis).</summary>
		internal Vector3D Radial(Point3D p)
		{
			Local(p, out double x, out double y, out _);
			double rho = Math.Sqrt(x * x + y * y);
			return rho < 1e-300 ? (Vector3D)Plane.AxisX.Clone() : (x / rho) * Plane.AxisX + (y / rho) * Plane.AxisY;
		}

		/// <inheritdoc />
		public override void TransformBy(Transformation xform)
		{
			Plane.TransformBy(xform);
		}

		/// <inheritdoc />
		public override Vector3D Normal(Point3D point, out Vector3D dirU, out Vector3D dirV)
		{
			dirU = (Vector3D)Plane.AxisX.Clone();
			dirV = (Vector3D)Plane.AxisY.Clone();
			return (Vector3D)Plane.AxisZ.Clone();
		}

		/// <summary>
		/// True when p lies, within tolerance, on the half-plane through the axis towards the X
		/// axis of the frame, where the angle of a surface of revolution starts and ends.
		/// </summary>
		internal bool OnSeamHalfPlane(Point3D p, double tolerance)
		{
			Local(p, out double x, out double y, out _);
			return Math.Abs(y) <= tolerance && x >= -tolerance;
		}

		/// <summary>True when the points, taken about the axis, all stand at one angle.</summary>
		internal bool AtOneAngle(Point3D[] points, double tolerance)
		{
			Vector3D first = null;
			foreach (Point3D p in points)
			{
				Local(p, out double x, out double y, out _);
				if (Math.Sqrt(x * x + y * y) <= tolerance)
					continue;
				Vector3D radial = new Vector3D(x, y, 0);
				if (first == null)
					first = radial;
				else if (Math.Abs(first.X * radial.Y - first.Y * radial.X) > tolerance * Math.Max(first.Length, radial.Length) || first.X * radial.X + first.Y * radial.Y < 0)
					return false;
			}
			return true;
		}

		/// <summary>True when p lies on the surface within tolerance.</summary>
		internal virtual bool IsOnSurface(Point3D p, double tolerance)
		{
			Local(p, out _, out _, out double z);
			return Math.Abs(z) <= tolerance;
		}
	}

	public partial class CylindricalSurf
	{
		internal override double Size => Radius;

		/// <inheritdoc />
		public override bool HasSeam => true;

		internal override int SeamCount => 1;

		internal override bool IsOnSurface(Point3D p, double tolerance)
		{
			Local(p, out double x, out double y, out _);
			return Math.Abs(Math.Sqrt(x * x + y * y) - Radius) <= tolerance;
		}

		internal override bool IsOnSeam(Point3D point, int index, double tolerance)
		{
			return IsOnSurface(point, tolerance) && OnSeamHalfPlane(point, tolerance);
		}

		internal override bool AreOnIsocurve(Point3D[] points, int index, double tolerance)
		{
			foreach (Point3D p in points)
				if (!IsOnSurface(p, tolerance))
					return false;
			return AtOneAngle(points, tolerance);
		}

		/// <summary>dirU runs round the axis, dirV along it; the normal points away from the axis.</summary>
		public override Vector3D Normal(Point3D point, out Vector3D dirU, out Vector3D dirV)
		{
			Vector3D radial = Radial(point);
			dirU = Vector3D.Cross(Plane.AxisZ, radial);
			dirV = (Vector3D)Plane.AxisZ.Clone();
			return radial;
		}
	}

	public partial class ConicalSurf
	{
		/// <summary>Radius of the cone at height z along the axis.</summary>
		private double RadiusAt(double z) => Radius + z * Math.Tan(HalfAngle);

		internal override bool IsOnSurface(Point3D p, double tolerance)
		{
			Local(p, out double x, out double y, out double z);
			return Math.Abs(Math.Sqrt(x * x + y * y) - RadiusAt(z)) * Math.Cos(HalfAngle) <= tolerance;
		}

		/// <summary>dirU runs round the axis, dirV down the line of the cone; normal = dirU x dirV.</summary>
		public override Vector3D Normal(Point3D point, out Vector3D dirU, out Vector3D dirV)
		{
			Vector3D radial = Radial(point);
			dirU = Vector3D.Cross(Plane.AxisZ, radial);
			dirV = Math.Cos(HalfAngle) * Plane.AxisZ + Math.Sin(HalfAngle) * radial;
			Vector3D normal = Vector3D.Cross(dirU, dirV);
			normal.Normalize();
			return normal;
		}
	}

	public partial class SphericalSurf
	{
		internal override bool IsOnSurface(Point3D p, double tolerance)
		{
			return Math.Abs(Point3D.Distance(p, Plane.Origin) - Radius) <= tolerance;
		}

		/// <summary>dirU runs along the parallel, dirV along the meridian; the normal points out.</summary>
		public override Vector3D Normal(Point3D point, out Vector3D dirU, out Vector3D dirV)
		{
			Vector3D normal = new Vector3D(Plane.Origin, point);
			if (!normal.Normalize())
				normal = (Vector3D)Plane.AxisX.Clone();
			dirU = Vector3D.Cross(Plane.AxisZ, Radial(point));
			dirV = Vector3D.Cross(normal, dirU);
			return normal;
		}
	}

	public partial class ToroidalSurf
	{
		internal override double Size => MajorRadius + MinorRadius;

		/// <inheritdoc />
		public override bool HasSeam => true;

		/// <summary>Two seams: the meridian circle at angle 0 (0) and the outer equator (1).</summary>
		internal override int SeamCount => 2;

		internal override bool IsOnSurface(Point3D p, double tolerance)
		{
			Local(p, out double x, out double y, out double z);
			double rho = Math.Sqrt(x * x + y * y) - MajorRadius;
			return Math.Abs(Math.Sqrt(rho * rho + z * z) - MinorRadius) <= tolerance;
		}

		internal override bool IsOnSeam(Point3D point, int index, double tolerance)
		{
			if (!IsOnSurface(point, tolerance))
				return false;
			if (index == 0)
				return OnSeamHalfPlane(point, tolerance);
			Local(point, out double x, out double y, out double z);
			return Math.Abs(z) <= tolerance && Math.Abs(Math.Sqrt(x * x + y * y) - MajorRadius - MinorRadius) <= tolerance;
		}

		/// <summary>Family 0: meridian circles (one angle); family 1: parallel circles (one height and distance from the axis).</summary>
		internal override bool AreOnIsocurve(Point3D[] points, int index, double tolerance)
		{
			foreach (Point3D p in points)
				if (!IsOnSurface(p, tolerance))
					return false;
			if (index == 0)
				return AtOneAngle(points, tolerance);
			Local(points[0], out double x0, out double y0, out double z0);
			double rho0 = Math.Sqrt(x0 * x0 + y0 * y0);
			foreach (Point3D p in points)
			{
				Local(p, out double x, out double y, out double z);
				if (Math.Abs(z - z0) > tolerance || Math.Abs(Math.Sqrt(x * x + y * y) - rho0) > tolerance)
					return false;
			}
			return true;
		}

		/// <summary>dirU runs round the axis, dirV round the tube; the normal points out of the tube.</summary>
		public override Vector3D Normal(Point3D point, out Vector3D dirU, out Vector3D dirV)
		{
			Vector3D radial = Radial(point);
			Point3D tubeCenter = Plane.Origin + MajorRadius * radial;
			Vector3D normal = new Vector3D(tubeCenter, point);
			if (!normal.Normalize())
				normal = radial;
			dirU = Vector3D.Cross(Plane.AxisZ, radial);
			dirV = Vector3D.Cross(normal, dirU);
			return normal;
		}
	}

	public partial class RevolvedSurf
	{
		/// <inheritdoc />
		public override bool HasSeam => true;

		internal override int SeamCount => 1;

		/// <summary>The generatrix parameter of the point the surface has nearest p, turned back to angle 0.</summary>
		private Point3D OnGeneratrix(Point3D p, out double t)
		{
			Local(p, out double x, out double y, out double z);
			Point3D atZero = Plane.Origin + Math.Sqrt(x * x + y * y) * Plane.AxisX + z * Plane.AxisZ;
			Generatrix.ClosestPointTo(atZero, out t);
			return atZero;
		}

		internal override bool IsOnSurface(Point3D p, double tolerance)
		{
			Point3D atZero = OnGeneratrix(p, out double t);
			return Point3D.Distance(Generatrix.PointAt(t), atZero) <= tolerance;
		}

		internal override bool IsOnSeam(Point3D point, int index, double tolerance)
		{
			return OnSeamHalfPlane(point, tolerance) && IsOnSurface(point, tolerance);
		}

		internal override bool AreOnIsocurve(Point3D[] points, int index, double tolerance)
		{
			foreach (Point3D p in points)
				if (!IsOnSurface(p, tolerance))
					return false;
			return AtOneAngle(points, tolerance);
		}

		/// <inheritdoc />
		public override void TransformBy(Transformation xform)
		{
			base.TransformBy(xform);
			((Entity)Generatrix).TransformBy(xform);
		}

		/// <summary>dirU runs round the axis, dirV along the generatrix turned to the point.</summary>
		public override Vector3D Normal(Point3D point, out Vector3D dirU, out Vector3D dirV)
		{
			OnGeneratrix(point, out double t);
			Vector3D tangent = Generatrix.TangentAt(t);
			Vector3D radial = Radial(point);
			double along = Vector3D.Dot(tangent, Plane.AxisX), up = Vector3D.Dot(tangent, Plane.AxisZ);
			dirU = Vector3D.Cross(Plane.AxisZ, radial);
			dirV = along * radial + up * Plane.AxisZ;
			Vector3D normal = Vector3D.Cross(dirU, dirV);
			normal.Normalize();
			return normal;
		}
	}

	public partial class TabulatedSurf
	{
		/// <inheritdoc />
		public override bool HasSeam => Directrix.IsClosed;

		internal override int SeamCount => HasSeam ? 1 : 0;

		/// <summary>The seam: the line along the direction through the start of the directrix.</summary>
		internal override bool IsOnSeam(Point3D point, int index, double tolerance)
		{
			Vector3D direction = (Vector3D)Generatrix.Clone();
			direction.Normalize();
			Vector3D d = new Vector3D(Directrix.StartPoint, point);
			return (d - Vector3D.Dot(d, direction) * direction).Length <= tolerance;
		}

		/// <inheritdoc />
		public override void TransformBy(Transformation xform)
		{
			((Entity)Directrix).TransformBy(xform);
			Generatrix.TransformBy(xform);
		}

		/// <summary>
		/// dirU along the directrix where the line along the direction through point meets it
		/// (found on 64 samples, then halved intervals), dirV along the direction.
		/// </summary>
		public override Vector3D Normal(Point3D point, out Vector3D dirU, out Vector3D dirV)
		{
			dirV = (Vector3D)Generatrix.Clone();
			dirV.Normalize();
			Interval domain = Directrix.Domain;
			const int n = 64;
			double step = domain.Length / n, best = domain.t0, bestDistance = double.MaxValue;
			for (int i = 0; i <= n; i++)
			{
				double t = domain.t0 + step * i, distance = OffLine(point, t, dirV);
				if (distance < bestDistance)
				{
					bestDistance = distance;
					best = t;
				}
			}
			for (int it = 0; it < 40; it++)
			{
				step /= 2;
				double lower = Math.Max(domain.Low, best - step), upper = Math.Min(domain.High, best + step);
				double dl = OffLine(point, lower, dirV), du = OffLine(point, upper, dirV);
				if (dl < bestDistance) { bestDistance = dl; best = lower; }
				if (du < bestDistance) { bestDistance = du; best = upper; }
			}
			dirU = Directrix.TangentAt(best);
			Vector3D normal = Vector3D.Cross(dirU, dirV);
			normal.Normalize();
			return normal;
		}

		private double OffLine(Point3D point, double t, Vector3D direction)
		{
			Vector3D d = new Vector3D(Directrix.PointAt(t), point);
			return (d - Vector3D.Dot(d, direction) * direction).Length;
		}
	}

	public partial class NurbsSurf
	{
		/// <summary>A surface entity on the same data (the arrays are shared).</summary>
		private Surface ToSurface() => new Surface(DegreeU, KnotVectorU, DegreeV, KnotVectorV, ControlPoints);

		/// <inheritdoc />
		public override bool HasSeam
		{
			get
			{
				Surface surface = ToSurface();
				return surface.IsClosedU || surface.IsClosedV;
			}
		}

		/// <inheritdoc />
		public override void TransformBy(Transformation xform)
		{
			foreach (Point4D cp in ControlPoints)
				cp.TransformBy(xform);
		}

		/// <summary>The derivatives at the surface parameters of point (see <see cref="Surface.PointInversion(Point3D, double, out double, out double)"/>).</summary>
		public override Vector3D Normal(Point3D point, out Vector3D dirU, out Vector3D dirV)
		{
			Surface surface = ToSurface();
			surface.PointInversion(point, 0, out double u, out double v);
			surface.PointAt(u, v, out Point3D _, out dirU, out dirV, out Vector3D normal);
			return normal;
		}
	}
}
