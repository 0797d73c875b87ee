using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// NURBS curve data as handed over from outside: degree P, knots U and weighted control
	/// points Pw, the form <see cref="Curve"/> is built from.
	/// </summary>
	internal sealed class GCurve
	{
		internal int P;
		internal double[] U;
		internal Point4D[] Pw;
	}
}
