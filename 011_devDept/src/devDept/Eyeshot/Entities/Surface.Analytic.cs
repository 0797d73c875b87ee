using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>Offset of the texture along U.</summary>
		public float TextureOffsetU { get; set; }

		/// <summary>Offset of the texture along V.</summary>
		public float TextureOffsetV { get; set; }

		/// <summary>Scale of the texture along U.</summary>
		public float TextureScaleU { get; set; } = 1;

		/// <summary>Scale of the texture along V.</summary>
		public float TextureScaleV { get; set; } = 1;

		/// <summary>Rotation of the texture, in radians.</summary>
		public float TextureRotationAngle { get; set; }

		/// <summary>
		/// The exact form of the surface for a boundary-representation face: the kind it was
		/// made as (cylinder, cone, sphere, torus, revolution, extrusion), a plane when all the
		/// control points lie in one (within 1e-6 of the control box diagonal), else the NURBS
		/// data itself.
		/// </summary>
		public AnalyticSurf GetAnalyticSurface()
		{
			switch (this)
			{
				case ConicalSurface cone:
					return new ConicalSurf((Plane)cone.Plane.Clone(), cone.Radius, cone.Alpha, 0);
				case CylindricalSurface cylinder:
					return new CylindricalSurf((Plane)cylinder.Plane.Clone(), cylinder.Radius, 0);
				case SphericalSurface sphere:
					return new SphericalSurf((Plane)sphere.Plane.Clone(), sphere.Radius, 0);
				case ToroidalSurface torus:
					return new ToroidalSurf((Plane)torus.Plane.Clone(), torus.MajorRadius, torus.MinorRadius, 0);
				case RevolvedSurface revolved:
					return new RevolvedSurf((Plane)revolved.Plane.Clone(), (ICurve)((Entity)revolved.Generatrix).Clone(), 0);
				case TabulatedSurface tabulated:
					return new TabulatedSurf((ICurve)((Entity)tabulated.Directrix).Clone(), (Vector3D)tabulated.Direction.Clone(), 0);
			}

			if (ControlPointsPlane(out Plane plane))
				return new PlanarSurf(plane);

			Surface copy = (Surface)Clone();
			return new NurbsSurf(copy.degree, copy.adkd, copy.aejd, copy.aejb, copy.aejc, 0);
		}

		/// <summary>The exact form of the surface (<see cref="GetAnalyticSurface"/>).</summary>
		public AnalyticSurf ToAnalyticSurf()
		{
			return GetAnalyticSurface();
		}

		/// <summary>
		/// The plane all the control points lie in, within 1e-6 of the control box diagonal: its
		/// origin is the first control point, its X axis runs along the first row.
		/// </summary>
		private bool ControlPointsPlane(out Plane plane)
		{
			plane = null;
			double tolerance = GetControlBoxSize().Diagonal * 1e-6;
			Point3D origin = aejc[0, 0].Euclid;
			Vector3D xAxis = null, normal = null;
			foreach (Point4D cp in aejc)
			{
				Vector3D d = new Vector3D(origin, cp.Euclid);
				if (xAxis == null)
				{
					if (d.Length > tolerance)
						xAxis = d;
				}
				else if (normal == null)
				{
					Vector3D n = Vector3D.Cross(xAxis, d);
					if (n.Length > tolerance * xAxis.Length)
						normal = n;
				}
			}
			if (normal == null)
				return false;
			xAxis.Normalize();
			normal.Normalize();
			foreach (Point4D cp in aejc)
				if (Math.Abs(Vector3D.Dot(new Vector3D(origin, cp.Euclid), normal)) > tolerance)
					return false;
			plane = new Plane(origin, xAxis, Vector3D.Cross(normal, xAxis));
			return true;
		}

		/// <summary>
		/// The same surface as a cylinder or a cone when it is ruled (degree 1 along V) between
		/// two arcs on one axis, with the isocurves at the ends of V as those arcs; null when it
		/// is not.
		/// </summary>
		public Surface Promote()
		{
			if (aejd != 1 || CountV() != 2)
				return null;
			if (!IsocurveU(DomainV.t0).TryGetArc(out Circle bottom) || !IsocurveU(DomainV.t1).TryGetArc(out Circle top))
				return null;

			double tolerance = GetControlBoxSize().Diagonal * Utility.alsn;
			Vector3D axis = new Vector3D(bottom.Center, top.Center);
			double height = axis.Length;
			if (height <= tolerance || !axis.Normalize())
				return null;
			Vector3D bottomNormal = (Vector3D)bottom.Plane.AxisZ.Clone(), topNormal = (Vector3D)top.Plane.AxisZ.Clone();
			if (Vector3D.Cross(axis, bottomNormal).Length > Utility.alsn || Vector3D.Cross(axis, topNormal).Length > Utility.alsn)
				return null;

			Vector3D xAxis = new Vector3D(bottom.Center, aejc[0, 0].Euclid);
			xAxis -= Vector3D.Dot(xAxis, axis) * axis;
			if (!xAxis.Normalize())
				return null;
			Plane plane = new Plane((Point3D)bottom.Center.Clone(), xAxis, Vector3D.Cross(axis, xAxis));
			Surface copy = (Surface)Clone();
			Line generatrix = new Line(aejc[0, 0].Euclid, aejc[0, 1].Euclid);

			if (Math.Abs(top.Radius - bottom.Radius) <= tolerance)
				return new CylindricalSurface(copy.degree, copy.adkd, copy.aejd, copy.aejb, copy.aejc, generatrix, bottom.Radius, plane);

			double alpha = Math.Atan((top.Radius - bottom.Radius) / height);
			Point3D apex = bottom.Center - (bottom.Radius / Math.Tan(alpha)) * axis;
			return new ConicalSurface(copy.degree, copy.adkd, copy.aejd, copy.aejb, copy.aejc, generatrix, bottom.Radius, plane, alpha, apex);
		}
	}
}
