using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>Grid steps a side of the tessellation given by <see cref="GetTessellation"/>.</summary>
		private const int TessellationSteps = 16;

		/// <summary>Triangles of the surface tessellation, indices into its vertices; null until tessellated.</summary>
		public IndexTriangle[] Triangles { get; set; }

		/// <summary>
		/// A tessellation of the whole domain on an even grid: the vertices are
		/// <see cref="PointUv"/>s carrying their (u, v), two triangles a cell, and one loop of lines
		/// round the border of the grid.
		/// </summary>
		internal void GetTessellation(out Point3D[] vertices, out IndexTriangle[] triangles, out IndexLine[][] boundaryLoops)
		{
			int n = TessellationSteps;
			Interval du = DomainU, dv = DomainV;
			vertices = new Point3D[(n + 1) * (n + 1)];
			for (int i = 0; i <= n; i++)
			{
				double u = du.ParameterAt((double)i / n);
				for (int j = 0; j <= n; j++)
				{
					double v = dv.ParameterAt((double)j / n);
					Point3D p = PointAt(u, v);
					vertices[i * (n + 1) + j] = new PointUv(p.X, p.Y, p.Z, u, v);
				}
			}

			triangles = new IndexTriangle[2 * n * n];
			int t = 0;
			for (int i = 0; i < n; i++)
			{
				for (int j = 0; j < n; j++)
				{
					int a = i * (n + 1) + j, b = a + n + 1;
					triangles[t++] = new IndexTriangle(a, b, a + 1);
					triangles[t++] = new IndexTriangle(a + 1, b, b + 1);
				}
			}

			// The border run counter-clockwise in (u, v): v low, u high, v high, u low.
			List<int> border = new List<int>(4 * n);
			for (int i = 0; i < n; i++) border.Add(i * (n + 1));
			for (int j = 0; j < n; j++) border.Add(n * (n + 1) + j);
			for (int i = n; i > 0; i--) border.Add(i * (n + 1) + n);
			for (int j = n; j > 0; j--) border.Add(j);
			IndexLine[] loop = new IndexLine[border.Count];
			for (int k = 0; k < border.Count; k++)
				loop[k] = new IndexLine(border[k], border[(k + 1) % border.Count]);
			boundaryLoops = new[] { loop };
		}
	}
}
