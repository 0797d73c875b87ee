using System;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	/// <summary>
	/// The exact geometry under a boundary-representation face: a plane, a surface of a given
	/// kind (cylinder, cone, sphere, torus, revolution, extrusion) or a NURBS surface.
	/// </summary>
	[Serializable]
	public abstract partial class AnalyticSurf : ICloneable
	{
		/// <summary>Number of the surface in the model it belongs to.</summary>
		public int Index { get; set; }

		protected AnalyticSurf(int index)
		{
			Index = index;
		}

		/// <inheritdoc />
		public abstract object Clone();
	}

	/// <summary>A plane.</summary>
	[Serializable]
	public partial class PlanarSurf : AnalyticSurf
	{
		/// <summary>The plane; for the kinds derived from it, the frame they are placed in.</summary>
		public Plane Plane;

		public PlanarSurf(Plane plane, int index = 0) : base(index)
		{
			Plane = plane;
		}

		/// <summary>A plane through origin with the given normal and X axis.</summary>
		public PlanarSurf(Point3D origin, Vector3D normal, Vector3D xAxis, int index) : this(FrameOf(origin, normal, xAxis), index)
		{
		}

		/// <summary>The frame with origin, Z axis along axisZ and X axis along xAxis.</summary>
		internal static Plane FrameOf(Point3D origin, Vector3D axisZ, Vector3D xAxis)
		{
			return new Plane(origin, xAxis, Vector3D.Cross(axisZ, xAxis));
		}

		/// <inheritdoc />
		public override object Clone()
		{
			return new PlanarSurf((Plane)Plane.Clone(), Index);
		}
	}

	/// <summary>A curve (the generatrix) revolved about the Z axis of the frame.</summary>
	[Serializable]
	public partial class RevolvedSurf : PlanarSurf
	{
		/// <summary>The revolved curve.</summary>
		public ICurve Generatrix;

		public RevolvedSurf(Plane plane, ICurve generatrix, int index) : base(plane, index)
		{
			Generatrix = generatrix;
		}

		/// <summary>Revolution about the axis through center; the seam starts towards xAxis.</summary>
		public RevolvedSurf(Point3D center, Vector3D axis, Vector3D xAxis, ICurve generatrix, int index) : this(FrameOf(center, axis, xAxis), generatrix, index)
		{
		}

		/// <summary>Point of the axis.</summary>
		public Point3D Center => Plane.Origin;

		/// <summary>Direction of the axis.</summary>
		public Vector3D Axis => Plane.AxisZ;

		/// <summary>The frame, whose X axis points where the seam is.</summary>
		public Plane SeamPlane => Plane;

		/// <inheritdoc />
		public override object Clone()
		{
			return new RevolvedSurf((Plane)Plane.Clone(), Generatrix == null ? null : (ICurve)((Entity)Generatrix).Clone(), Index);
		}
	}

	/// <summary>A curve moved along a direction.</summary>
	[Serializable]
	public partial class TabulatedSurf : AnalyticSurf
	{
		/// <summary>The moved curve.</summary>
		public ICurve Directrix;

		/// <summary>Direction and length of the move.</summary>
		public Vector3D Generatrix;

		public TabulatedSurf(ICurve directrix, Vector3D direction, int index) : base(index)
		{
			Directrix = directrix;
			Generatrix = direction;
		}

		/// <inheritdoc />
		public override object Clone()
		{
			return new TabulatedSurf(Directrix == null ? null : (ICurve)((Entity)Directrix).Clone(), (Vector3D)Generatrix.Clone(), Index);
		}
	}

	/// <summary>A cylinder about the Z axis of the frame.</summary>
	[Serializable]
	public partial class CylindricalSurf : PlanarSurf
	{
		/// <summary>Radius; for a cone, the one at the frame origin.</summary>
		public double Radius;

		public CylindricalSurf(Plane plane, double radius, int index) : base(plane, index)
		{
			Radius = radius;
		}

		public CylindricalSurf(Point3D origin, Vector3D axis, Vector3D xAxis, double radius, int index) : this(FrameOf(origin, axis, xAxis), radius, index)
		{
		}

		/// <inheritdoc />
		public override object Clone()
		{
			return new CylindricalSurf((Plane)Plane.Clone(), Radius, Index);
		}
	}

	/// <summary>A cone about the Z axis of the frame.</summary>
	[Serializable]
	public partial class ConicalSurf : CylindricalSurf
	{
		/// <summary>Half-angle of the cone, in radians.</summary>
		public double HalfAngle;

		public ConicalSurf(Plane plane, double radius, double halfAngle, int index) : base(plane, radius, index)
		{
			HalfAngle = halfAngle;
		}

		public ConicalSurf(Point3D origin, Vector3D axis, Vector3D xAxis, double radius, double halfAngle, int index) : this(FrameOf(origin, axis, xAxis), radius, halfAngle, index)
		{
		}

		/// <inheritdoc />
		public override object Clone()
		{
			return new ConicalSurf((Plane)Plane.Clone(), Radius, HalfAngle, Index);
		}
	}

	/// <summary>A sphere centred on the frame origin, its poles on the Z axis.</summary>
	[Serializable]
	public partial class SphericalSurf : CylindricalSurf
	{
		public SphericalSurf(Plane plane, double radius, int index) : base(plane, radius, index)
		{
		}

		public SphericalSurf(Point3D center, Vector3D axis, Vector3D xAxis, double radius, int index) : this(FrameOf(center, axis, xAxis), radius, index)
		{
		}

		/// <inheritdoc />
		public override object Clone()
		{
			return new SphericalSurf((Plane)Plane.Clone(), Radius, Index);
		}
	}

	/// <summary>A torus about the Z axis of the frame.</summary>
	[Serializable]
	public partial class ToroidalSurf : PlanarSurf
	{
		/// <summary>Distance of the tube centre from the axis.</summary>
		public double MajorRadius;

		/// <summary>Radius of the tube.</summary>
		public double MinorRadius;

		public ToroidalSurf(Plane plane, double majorRadius, double minorRadius, int index) : base(plane, index)
		{
			MajorRadius = majorRadius;
			MinorRadius = minorRadius;
		}

		public ToroidalSurf(Point3D center, Vector3D axis, Vector3D xAxis, double majorRadius, double minorRadius, int index) : this(FrameOf(center, axis, xAxis), majorRadius, minorRadius, index)
		{
		}

		/// <inheritdoc />
		public override object Clone()
		{
			return new ToroidalSurf((Plane)Plane.Clone(), MajorRadius, MinorRadius, Index);
		}
	}

	/// <summary>A NURBS surface given by its degrees, knot vectors and control points.</summary>
	[Serializable]
	public partial class NurbsSurf : AnalyticSurf
	{
		public int DegreeU;
		public double[] KnotVectorU;
		public int DegreeV;
		public double[] KnotVectorV;
		public Point4D[,] ControlPoints;

		public NurbsSurf(int degreeU, double[] knotVectorU, int degreeV, double[] knotVectorV, Point4D[,] controlPoints, int index) : base(index)
		{
			DegreeU = degreeU;
			KnotVectorU = knotVectorU;
			DegreeV = degreeV;
			KnotVectorV = knotVectorV;
			ControlPoints = controlPoints;
		}

		/// <inheritdoc />
		public override object Clone()
		{
			Point4D[,] controlPoints = new Point4D[ControlPoints.GetLength(0), ControlPoints.GetLength(1)];
			for (int i = 0; i < controlPoints.GetLength(0); i++)
				for (int j = 0; j < controlPoints.GetLength(1); j++)
					controlPoints[i, j] = (Point4D)ControlPoints[i, j].Clone();
			return new NurbsSurf(DegreeU, (double[])KnotVectorU.Clone(), DegreeV, (double[])KnotVectorV.Clone(), controlPoints, Index);
		}
	}
}
