using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// Skinned surfaces through a list of sections (The NURBS Book, 10.3): the sections are
		/// brought to one degree and one knot vector along U, and each column of their control
		/// points is interpolated across them along V with the given degree. A <see cref="Point"/>
		/// may stand as first or last section. With splitAtCorners and sections made of the same
		/// number of pieces, one surface is made per piece; else one surface in all. The V
		/// parameters of the sections follow the chord lengths between them with speedChange,
		/// else they are evenly spaced.
		/// </summary>
		public static Surface[] Loft(IList<ICurve> curveList, int degree, bool splitAtCorners, bool speedChange)
		{
			int pieces = 1;
			if (splitAtCorners)
			{
				pieces = -1;
				foreach (ICurve section in curveList)
				{
					if (section is Point)
						continue;
					int count = section.GetIndividualCurves().Length;
					if (pieces == -1)
						pieces = count;
					else if (pieces != count)
						pieces = 1;
				}
				if (pieces < 1)
					pieces = 1;
			}

			Surface[] surfaces = new Surface[pieces];
			for (int k = 0; k < pieces; k++)
			{
				List<Curve> sections = new List<Curve>(curveList.Count);
				foreach (ICurve section in curveList)
				{
					if (section is Point point)
						sections.Add(null);
					else
						sections.Add((pieces == 1 ? section : section.GetIndividualCurves()[k]).GetNurbsForm());
				}
				// A point section is a curve all of whose control points are the point.
				for (int i = 0; i < curveList.Count; i++)
				{
					if (sections[i] == null)
					{
						Curve model = sections[i == 0 ? 1 : i - 1];
						Point3D p = ((Point)curveList[i]).Position;
						Point3D[] same = new Point3D[Math.Max(2, model.Degree + 1)];
						for (int j = 0; j < same.Length; j++)
							same[j] = (Point3D)p.Clone();
						sections[i] = new Curve(model.Degree, same);
					}
				}
				surfaces[k] = Skin(sections, degree, speedChange);
			}
			return surfaces;
		}

		/// <summary>
		/// The surfaces of a curve moved along direction while turning about the axis through center
		/// along direction by angle in all, one per piece of the curve: numberOfSections turned and
		/// moved copies of the piece are skinned (cubic across them when there are enough). U runs
		/// along the extrusion, V along the curve.
		/// </summary>
		public static Surface[] ExtrudeWithTwist(ICurve curve, Vector3D direction, Point3D center, double angle, int numberOfSections)
		{
			int n = Math.Max(2, numberOfSections);
			ICurve[] parts = curve.GetIndividualCurves();
			Surface[] surfaces = new Surface[parts.Length];
			for (int k = 0; k < parts.Length; k++)
			{
				List<Curve> sections = new List<Curve>(n);
				for (int i = 0; i < n; i++)
				{
					double r = (double)i / (n - 1);
					Curve section = (Curve)parts[k].GetNurbsForm().Clone();
					section.TransformBy(new Rotation(angle * r, direction, center));
					section.TransformBy(new Translation(direction * r));
					sections.Add(section);
				}
				Surface skinned = Skin(sections, 3, false);
				// Transpose, so U runs along the extrusion.
				Point4D[,] cps = new Point4D[skinned.CountV(), skinned.CountU()];
				for (int i = 0; i < skinned.CountU(); i++)
					for (int j = 0; j < skinned.CountV(); j++)
						cps[j, i] = skinned.aejc[i, j];
				surfaces[k] = new Surface(skinned.aejd, skinned.aejb, skinned.degree, skinned.adkd, cps);
			}
			return surfaces;
		}

		/// <summary>
		/// The skinned surface through compatible copies of the sections; V degree at most one less
		/// than the number of sections.
		/// </summary>
		private static Surface Skin(List<Curve> input, int degree, bool chordLength)
		{
			List<Curve> sections = new List<Curve>(input.Count);
			int p = 0;
			foreach (Curve c in input)
			{
				Curve copy = (Curve)c.Clone();
				NormalizeDomain(copy);
				sections.Add(copy);
				p = Math.Max(p, copy.Degree);
			}
			foreach (Curve c in sections)
			{
				if (c.Degree < p)
					c.DegreeElevate(p - c.Degree);
			}
			// Every section gets the knots any other one has.
			for (int pass = 0; pass < 2; pass++)
			{
				for (int i = 0; i < sections.Count; i++)
				{
					for (int j = 0; j < sections.Count; j++)
					{
						double[] missing = MissingKnots(sections[i].KnotVector, sections[j].KnotVector);
						if (missing.Length > 0)
							sections[i].RefineKnotVector(missing);
					}
				}
			}

			int count = sections[0].ControlPoints.Length, k = sections.Count;
			int q = Math.Max(1, Math.Min(degree, k - 1));

			// Section parameters: chord lengths between sections averaged over the columns, or even.
			double[] v = new double[k];
			if (chordLength)
			{
				for (int i = 0; i < count; i++)
				{
					double total = 0;
					double[] d = new double[k];
					for (int s = 1; s < k; s++)
					{
						d[s] = Point3D.Distance(sections[s - 1].ControlPoints[i].Euclid, sections[s].ControlPoints[i].Euclid);
						total += d[s];
					}
					double run = 0;
					for (int s = 1; s < k; s++)
					{
						run += total > 0 ? d[s] / total : 1.0 / (k - 1);
						v[s] += run / count;
					}
				}
				v[k - 1] = 1;
			}
			else
			{
				for (int s = 0; s < k; s++)
					v[s] = (double)s / (k - 1);
			}

			// Knots by averaging (The NURBS Book, 9.8).
			double[] knotsV = null;
			NurbsBase.AveragedKnots(v, q, ref knotsV);

			// The interpolation matrix, the same for every column.
			double[,] a = new double[k, k];
			for (int s = 0; s < k; s++)
			{
				int span = KnotVectorExtender.FindSpan(knotsV, k - 1, q, v[s]);
				double[] basis = KnotVectorExtender.BasisFuns(knotsV, span, v[s], q);
				for (int j = 0; j <= q; j++)
					a[s, span - q + j] = basis[j];
			}

			Point4D[,] cps = new Point4D[count, k];
			for (int i = 0; i < count; i++)
			{
				double[,] b = new double[k, 4];
				for (int s = 0; s < k; s++)
				{
					Point4D cp = sections[s].ControlPoints[i];
					b[s, 0] = cp.X;
					b[s, 1] = cp.Y;
					b[s, 2] = cp.Z;
					b[s, 3] = cp.W;
				}
				double[,] x = Solve((double[,])a.Clone(), b);
				for (int s = 0; s < k; s++)
					cps[i, s] = new Point4D(x[s, 0], x[s, 1], x[s, 2], x[s, 3]);
			}
			return new Surface(p, (double[])sections[0].KnotVector.Clone(), q, knotsV, cps);
		}

		/// <summary>Solves a x = b by Gaussian elimination with partial pivoting, for all columns of b.</summary>
		private static double[,] Solve(double[,] a, double[,] b)
		{
			int n = a.GetLength(0), m = b.GetLength(1);
			for (int c = 0; c < n; c++)
			{
				int pivot = c;
				for (int r = c + 1; r < n; r++)
					if (Math.Abs(a[r, c]) > Math.Abs(a[pivot, c]))
						pivot = r;
				for (int j = 0; j < n; j++) { double t = a[c, j]; a[c, j] = a[pivot, j]; a[pivot, j] = t; }
				for (int j = 0; j < m; j++) { double t = b[c, j]; b[c, j] = b[pivot, j]; b[pivot, j] = t; }
				for (int r = c + 1; r < n; r++)
				{
					double f = a[r, c] / a[c, c];
					if (f == 0)
						continue;
					for (int j = c; j < n; j++)
						a[r, j] -= f * a[c, j];
					for (int j = 0; j < m; j++)
						b[r, j] -= f * b[c, j];
				}
			}
			double[,] x = new double[n, m];
			for (int r = n - 1; r >= 0; r--)
			{
				for (int j = 0; j < m; j++)
				{
					double sum = b[r, j];
					for (int c = r + 1; c < n; c++)
						sum -= a[r, c] * x[c, j];
					x[r, j] = sum / a[r, r];
				}
			}
			return x;
		}
	}
}
