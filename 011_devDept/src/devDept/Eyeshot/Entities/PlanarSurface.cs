using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// NURBS surface lying on a plane, which it keeps for the planar shortcuts of intersections.
	/// </summary>
	[Serializable]
	public class PlanarSurface : Surface
	{
		private Plane plane;

		public PlanarSurface(int degreeU, double[] knotVectorU, int degreeV, double[] knotVectorV, Point4D[,] controlPoints, Plane plane)
			: base(degreeU, knotVectorU, degreeV, knotVectorV, controlPoints)
		{
			this.plane = plane;
		}

		protected PlanarSurface(PlanarSurface another) : base(another)
		{
			plane = (Plane)another.plane?.Clone();
		}

		/// <summary>The plane the surface lies on.</summary>
		public Plane Plane => plane;

		/// <summary>Sets the plane the surface lies on.</summary>
		internal void SetPlane(Plane value)
		{
			plane = value;
		}

		/// <summary>Transforms the control points and the plane.</summary>
		public override void TransformBy(Transformation xform)
		{
			plane?.TransformBy(xform);
			base.TransformBy(xform);
		}

		public override devDept.Serialization.EntitySurrogate ConvertToSurrogate()
		{
			return new devDept.Serialization.PlanarSurfaceSurrogate(this);
		}

		/// <inheritdoc />
		public override object Clone()
		{
			return new PlanarSurface(this);
		}
	}
}
