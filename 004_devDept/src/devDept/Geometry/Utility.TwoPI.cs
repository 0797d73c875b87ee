using System;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>A full turn in radians, 2π.</summary>
		public const double TwoPI = 2 * Math.PI;
	}
}
