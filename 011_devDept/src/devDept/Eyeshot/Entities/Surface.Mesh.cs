using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// Tessellates the surface on a grid of its domain into a mesh of the given nature. The
		/// grid is finer for a smaller <paramref name="deviation"/> relative to the control box
		/// (from 2 to 128 steps a side); 0 takes 16 steps.
		/// </summary>
		public Mesh ConvertToMesh(double deviation, double angle, Mesh.natureType nature, bool weld)
		{
			double diagonal = GetControlBoxSize().Diagonal;
			int steps = deviation > 0 && diagonal > 0 ? Math.Max(2, Math.Min(128, (int)Math.Ceiling(Math.Sqrt(diagonal / deviation)))) : 16;

			Interval domainU = DomainU, domainV = DomainV;
			List<Point3D> vertices = new List<Point3D>((steps + 1) * (steps + 1));
			List<IndexTriangle> triangles = new List<IndexTriangle>(2 * steps * steps);

			for (int i = 0; i <= steps; i++)
			{
				double u = domainU.t0 + (domainU.t1 - domainU.t0) * i / steps;
				for (int j = 0; j <= steps; j++)
					vertices.Add(PointAt(u, domainV.t0 + (domainV.t1 - domainV.t0) * j / steps));
			}

			for (int i = 0; i < steps; i++)
			{
				for (int j = 0; j < steps; j++)
				{
					int a = i * (steps + 1) + j, b = a + steps + 1;
					triangles.Add(new IndexTriangle(a, b, a + 1));
					triangles.Add(new IndexTriangle(a + 1, b, b + 1));
				}
			}

			Mesh grid = new Mesh(vertices, triangles);
			grid.CopyAttributes(this);

			return grid.ConvertToMesh(deviation, angle, nature, weld);
		}
	}
}
