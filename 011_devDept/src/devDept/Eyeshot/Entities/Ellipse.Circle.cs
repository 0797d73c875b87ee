using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Ellipse
	{
		/// <summary>True when the two radii are equal (within <see cref="Utility.alsn"/> of the larger): the ellipse is a circle.</summary>
		public bool IsCircle => Math.Abs(RadiusX - RadiusY) <= Utility.alsn * Math.Max(RadiusX, RadiusY);
	}
}
