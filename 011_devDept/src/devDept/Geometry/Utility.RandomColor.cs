using System;
using System.Drawing;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// An opaque color with red, green and blue drawn from <paramref name="random"/>; a generator made
		/// with a fixed seed gives the same colors in the same order.
		/// </summary>
		public static Color GetRandomColor(Random random)
		{
			return Color.FromArgb(255, random.Next(256), random.Next(256), random.Next(256));
		}
	}
}
