using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// NURBS surface made by moving a curve (the directrix) along a direction.
	/// </summary>
	[Serializable]
	public class TabulatedSurface : Surface
	{
		/// <summary>Direction and length of the extrusion.</summary>
		public Vector3D Direction;

		/// <summary>The extruded curve.</summary>
		public ICurve Directrix;

		public TabulatedSurface(int degreeU, double[] knotVectorU, int degreeV, double[] knotVectorV, Point4D[,] controlPoints, Vector3D direction, ICurve directrix)
			: base(degreeU, knotVectorU, degreeV, knotVectorV, controlPoints)
		{
			Direction = direction;
			Directrix = directrix;
		}

		protected TabulatedSurface(TabulatedSurface another) : base(another)
		{
			Direction = (Vector3D)another.Direction?.Clone();
			Directrix = (ICurve)((Entity)another.Directrix)?.Clone();
		}

		/// <inheritdoc />
		public override object Clone()
		{
			return new TabulatedSurface(this);
		}
	}

	/// <summary>
	/// NURBS surface made by revolving a curve (the generatrix) about the Z axis of a plane.
	/// </summary>
	[Serializable]
	public class RevolvedSurface : Surface
	{
		/// <summary>
		/// The writer's surface of revolution: the generatrix turned about the axis through
		/// origin, facing the given sense.
		/// </summary>
		internal static ModelWrapper SetAsContinuousSurface(ICurve generatrix, Point3D origin, Vector3D axis, bool sense)
		{
			ModelWrapper surface = new ModelWrapper();
			surface.SetLoadCase(TrimCurve.CreateFrom(generatrix), new[] { origin.X, origin.Y, origin.Z }, new[] { axis.X, axis.Y, axis.Z });
			surface.AssignOutputFlag(sense);
			return surface;
		}

		/// <summary>The revolved curve.</summary>
		public ICurve Generatrix;

		/// <summary>Plane whose origin is on the axis and whose Z axis is the axis.</summary>
		public Plane Plane;

		public RevolvedSurface(int degreeU, double[] knotVectorU, int degreeV, double[] knotVectorV, Point4D[,] controlPoints, ICurve generatrix, Plane plane)
			: base(degreeU, knotVectorU, degreeV, knotVectorV, controlPoints)
		{
			Generatrix = generatrix;
			Plane = plane;
		}

		protected RevolvedSurface(RevolvedSurface another) : base(another)
		{
			Generatrix = (ICurve)((Entity)another.Generatrix)?.Clone();
			Plane = (Plane)another.Plane?.Clone();
		}

		/// <summary>Point of the axis: the plane origin.</summary>
		public Point3D Center => Plane.Origin;

		/// <summary>Direction of the axis: the plane Z axis.</summary>
		public Vector3D Axis => Plane.AxisZ;

		public override devDept.Serialization.EntitySurrogate ConvertToSurrogate()
		{
			return new devDept.Serialization.RevolvedSurfaceSurrogate(this);
		}

		/// <inheritdoc />
		public override object Clone()
		{
			return new RevolvedSurface(this);
		}
	}

	/// <summary>Revolved surface of a segment parallel to the axis.</summary>
	[Serializable]
	public class CylindricalSurface : RevolvedSurface
	{
		/// <summary>Distance of the segment from the axis.</summary>
		public double Radius;

		public CylindricalSurface(int degreeU, double[] knotVectorU, int degreeV, double[] knotVectorV, Point4D[,] controlPoints, ICurve generatrix, double radius, Plane plane)
			: base(degreeU, knotVectorU, degreeV, knotVectorV, controlPoints, generatrix, plane)
		{
			Radius = radius;
		}

		protected CylindricalSurface(CylindricalSurface another) : base(another)
		{
			Radius = another.Radius;
		}

		/// <inheritdoc />
		public override object Clone()
		{
			return new CylindricalSurface(this);
		}
	}

	/// <summary>
	/// Revolved surface of a segment leaning to the axis; Radius is the one at the plane origin.
	/// </summary>
	[Serializable]
	public class ConicalSurface : CylindricalSurface
	{
		/// <summary>Half-angle of the cone, in radians.</summary>
		public double Alpha;

		/// <summary>Where the segment line meets the axis.</summary>
		public Point3D Apex;

		public ConicalSurface(int degreeU, double[] knotVectorU, int degreeV, double[] knotVectorV, Point4D[,] controlPoints, ICurve generatrix, double radius, Plane plane, double alpha, Point3D apex)
			: base(degreeU, knotVectorU, degreeV, knotVectorV, controlPoints, generatrix, radius, plane)
		{
			Alpha = alpha;
			Apex = apex;
		}

		protected ConicalSurface(ConicalSurface another) : base(another)
		{
			Alpha = another.Alpha;
			Apex = (Point3D)another.Apex?.Clone();
		}

		/// <inheritdoc />
		public override object Clone()
		{
			return new ConicalSurface(this);
		}
	}

	/// <summary>Revolved surface of an arc centred on the axis.</summary>
	[Serializable]
	public class SphericalSurface : RevolvedSurface
	{
		/// <summary>Radius of the arc.</summary>
		public double Radius;

		public SphericalSurface(int degreeU, double[] knotVectorU, int degreeV, double[] knotVectorV, Point4D[,] controlPoints, ICurve generatrix, double radius, Plane plane)
			: base(degreeU, knotVectorU, degreeV, knotVectorV, controlPoints, generatrix, plane)
		{
			Radius = radius;
		}

		protected SphericalSurface(SphericalSurface another) : base(another)
		{
			Radius = another.Radius;
		}

		public override devDept.Serialization.EntitySurrogate ConvertToSurrogate()
		{
			return new devDept.Serialization.SphericalSurfaceSurrogate(this);
		}

		/// <inheritdoc />
		public override object Clone()
		{
			return new SphericalSurface(this);
		}
	}

	/// <summary>Revolved surface of an arc whose centre is off the axis.</summary>
	[Serializable]
	public partial class ToroidalSurface : RevolvedSurface
	{
		/// <summary>Distance of the arc centre from the axis.</summary>
		public double MajorRadius;

		/// <summary>Radius of the arc.</summary>
		public double MinorRadius;

		public ToroidalSurface(int degreeU, double[] knotVectorU, int degreeV, double[] knotVectorV, Point4D[,] controlPoints, ICurve generatrix, double majorRadius, double minorRadius, Plane plane)
			: base(degreeU, knotVectorU, degreeV, knotVectorV, controlPoints, generatrix, plane)
		{
			MajorRadius = majorRadius;
			MinorRadius = minorRadius;
		}

		protected ToroidalSurface(ToroidalSurface another) : base(another)
		{
			MajorRadius = another.MajorRadius;
			MinorRadius = another.MinorRadius;
		}

		/// <inheritdoc />
		public override object Clone()
		{
			return new ToroidalSurface(this);
		}
	}
}
