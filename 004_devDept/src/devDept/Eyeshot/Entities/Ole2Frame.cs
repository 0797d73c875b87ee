using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// The frame of an OLE object of a drawing: the rectangle it covers on a plane, from the
	/// plane origin (its lower left corner) along the plane axes.
	/// </summary>
	[Serializable]
	public class Ole2Frame : Entity
	{
		private Plane plane;

		public Ole2Frame(Plane plane, double width, double height) : base(entityNatureType.Wire)
		{
			this.plane = (Plane)plane.Clone();
			Width = width;
			Height = height;
			_vertices = new[] { plane.PointAt(0, 0), plane.PointAt(width, 0), plane.PointAt(width, height), plane.PointAt(0, height), plane.PointAt(0, 0) };
			UpdateBoundingBox();
		}

		protected Ole2Frame(Ole2Frame another) : base(another)
		{
			plane = (Plane)another.plane.Clone();
			Width = another.Width;
			Height = another.Height;
		}

		/// <summary>The plane of the frame; its origin is the lower left corner.</summary>
		public Plane Plane
		{
			get { return plane; }
		}

		public double Width { get; }

		public double Height { get; }

		public override void TransformBy(Transformation xform)
		{
			plane.TransformBy(xform);
			base.TransformBy(xform);
		}

		public override object Clone()
		{
			return new Ole2Frame(this);
		}
	}
}
