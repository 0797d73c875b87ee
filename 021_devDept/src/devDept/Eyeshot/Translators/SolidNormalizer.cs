using System;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Moves the vertices of solids onto an integer grid laid over a box (Normalize), so that a boolean
	/// that failed on nearly coincident vertices can be tried again, and maps them back (Restore).
	/// </summary>
	internal class SolidNormalizer
	{
		readonly int resolution;
		readonly Point3D min;
		readonly double[] size;

		/// <param name="resolution">Number of grid steps along each side of the box.</param>
		/// <param name="min">Lower corner of the box.</param>
		/// <param name="max">Upper corner of the box.</param>
		internal SolidNormalizer(int resolution, Point3D min, Point3D max)
		{
			this.resolution = resolution;
			this.min = (Point3D)min.Clone();
			size = new double[] { Math.Max(max.X - min.X, 1e-12), Math.Max(max.Y - min.Y, 1e-12), Math.Max(max.Z - min.Z, 1e-12) };
		}

		/// <summary>Puts every vertex of the solid on the grid, in grid units.</summary>
		internal void Normalize(Solid solid)
		{
			foreach (Solid.Portion portion in solid.Portions)
				foreach (Point3D p in portion.Vertices)
				{
					p.X = Math.Round((p.X - min.X) / size[0] * resolution);
					p.Y = Math.Round((p.Y - min.Y) / size[1] * resolution);
					p.Z = Math.Round((p.Z - min.Z) / size[2] * resolution);
				}
			solid.Regen(0);
		}

		/// <summary>Takes every vertex of the solid from grid units back to the box.</summary>
		internal void Restore(Solid solid)
		{
			foreach (Solid.Portion portion in solid.Portions)
				foreach (Point3D p in portion.Vertices)
				{
					p.X = min.X + p.X / resolution * size[0];
					p.Y = min.Y + p.Y / resolution * size[1];
					p.Z = min.Z + p.Z / resolution * size[2];
				}
			solid.Regen(0);
		}
	}
}
