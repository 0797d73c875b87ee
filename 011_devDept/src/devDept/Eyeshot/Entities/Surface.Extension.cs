using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// Extends the surface past its open ends by factor times the domain length in each
		/// direction; the old parameters keep their points. The end spans are made single
		/// polynomial pieces (their inner knot inserted to full multiplicity) and carried on by
		/// the de Casteljau steps at a parameter past their end, so the surface keeps its shape
		/// and goes on as the same polynomials.
		/// </summary>
		public void Enlarge(double factor)
		{
			if (!IsClosedU)
			{
				double extra = DomainU.Length * factor;
				ExtendU(extra, true);
				ExtendU(extra, false);
			}
			if (!IsClosedV)
			{
				SwapUV();
				double extra = DomainU.Length * factor;
				ExtendU(extra, true);
				ExtendU(extra, false);
				SwapUV();
			}
		}

		/// <summary>Extends the U direction by extra at its end (atEnd) or its start.</summary>
		private void ExtendU(double extra, bool atEnd)
		{
			if (!atEnd)
				ReverseU();

			int p = degree, last = LastIndexU();
			double a = adkd[last], b = adkd[last + 1];
			bool extend = a < b && p > 0;
			if (extend)
			{
				// The inner knot of the last span to multiplicity p.
				int multiplicity = 0;
				for (int k = last; k >= 0 && adkd[k] == a; k--)
					multiplicity++;
				for (int r = multiplicity; r < p; r++)
					InsertKnotU(a);

				last = LastIndexU();
				double s = (b + extra - a) / (b - a);
				for (int j = 0; j <= LastIndexV(); j++)
				{
					Point4D[] q = new Point4D[p + 1];
					for (int k = 0; k <= p; k++)
						q[k] = (Point4D)aejc[last - p + k, j].Clone();
					// de Casteljau at s: the k-th point of each round's start is the new k-th point.
					Point4D[] extended = new Point4D[p + 1];
					extended[0] = q[0];
					for (int r = 1; r <= p; r++)
					{
						for (int k = 0; k <= p - r; k++)
							q[k] = new Point4D((1 - s) * q[k].X + s * q[k + 1].X, (1 - s) * q[k].Y + s * q[k + 1].Y, (1 - s) * q[k].Z + s * q[k + 1].Z, (1 - s) * q[k].W + s * q[k + 1].W);
						extended[r] = q[0];
					}
					for (int k = 0; k <= p; k++)
						aejc[last - p + k, j] = extended[k];
				}
				for (int k = last + 1; k < adkd.Length; k++)
					adkd[k] = b + extra;
			}

			if (!atEnd)
			{
				// Mirrored back, the old start would stand at extra: the knots are moved so the
				// old parameters keep their points.
				ReverseU();
				if (extend)
					KnotVectorExtender.Offset(adkd, -extra);
			}
		}

		/// <summary>Inserts the knot t once in the U direction (The NURBS Book, A5.3).</summary>
		private void InsertKnotU(double t)
		{
			int p = degree, n = LastIndexU();
			int k = KnotVectorExtender.FindSpan(adkd, n, p, t);
			int s = 0;
			for (int i = k; i >= 0 && adkd[i] == t; i--)
				s++;

			double[] knots = new double[adkd.Length + 1];
			for (int i = 0; i <= k; i++)
				knots[i] = adkd[i];
			knots[k + 1] = t;
			for (int i = k + 1; i < adkd.Length; i++)
				knots[i + 1] = adkd[i];

			Point4D[,] points = new Point4D[n + 2, CountV()];
			for (int j = 0; j < CountV(); j++)
			{
				for (int i = 0; i <= k - p; i++)
					points[i, j] = aejc[i, j];
				for (int i = k - s; i <= n; i++)
					points[i + 1, j] = aejc[i, j];
				for (int i = k - p + 1; i <= k - s; i++)
				{
					double alpha = (t - adkd[i]) / (adkd[i + p] - adkd[i]);
					Point4D q = aejc[i, j], r = aejc[i - 1, j];
					points[i, j] = new Point4D(alpha * q.X + (1 - alpha) * r.X, alpha * q.Y + (1 - alpha) * r.Y, alpha * q.Z + (1 - alpha) * r.Z, alpha * q.W + (1 - alpha) * r.W);
				}
			}
			adkd = knots;
			aejc = points;
		}
	}
}
