using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// A planar sketch: curves and points on a plane, kept by the constraint solver, edited through the sketch manager.
	/// </summary>
	public partial class SketchEntity : Entity
	{
		/// <summary>
		/// Creates an empty sketch on the given plane.
		/// </summary>
		public SketchEntity(Plane plane)
		{
			Plane = plane;
		}

		/// <summary>
		/// The sketch plane.
		/// </summary>
		public Plane Plane { get; set; }

		public override object Clone()
		{
			return new SketchEntity((Plane)Plane.Clone());
		}
	}
}
