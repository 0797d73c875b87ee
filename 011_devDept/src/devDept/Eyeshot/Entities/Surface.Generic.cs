using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// The plain NURBS form of the surface (a <see cref="Surface"/> whatever kind this one is),
		/// with copies of its knots and control points and without trimming.
		/// </summary>
		public Surface GetGeneric()
		{
			Point4D[,] cps = new Point4D[CountU(), CountV()];
			for (int i = 0; i < CountU(); i++)
				for (int j = 0; j < CountV(); j++)
					cps[i, j] = (Point4D)aejc[i, j].Clone();
			return new Surface(degree, (double[])adkd.Clone(), aejd, (double[])aejb.Clone(), cps);
		}
	}
}
