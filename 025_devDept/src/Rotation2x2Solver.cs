using System;

/// <summary>
/// Brings a real 2×2 matrix [a b; c d] to standard form with one plane rotation (cs, sn), returning
/// the eigenvalues as real and imaginary parts. On exit, either c is 0 and a, d are the two real
/// eigenvalues, or a equals d and b·c is negative, giving the pair a ± i·√(|b|·|c|). The default
/// constructor builds its own helpers.
/// </summary>
internal sealed class Rotation2x2Solver
{
	public Rotation2x2Solver(Evaluator2 evaluator, NumericHelper numeric)
	{
		this.evaluator = evaluator;
		this.numeric = numeric;
	}

	public Rotation2x2Solver()
	{
		FirstLetterComparer comparer = new FirstLetterComparer();
		SettingsStore settings = new SettingsStore();
		NumericHelper numeric = new NumericHelper();
		EdgeTable edges = new EdgeTable(settings);
		SeriesSolver series = new SeriesSolver(settings);
		VertexTable vertices = new VertexTable(settings);
		TopologyContext topology = new TopologyContext(settings, edges, series, vertices);
		Evaluator2 evaluator = new Evaluator2(comparer, topology);
		this.evaluator = evaluator;
		this.numeric = numeric;
	}

	public void Decompose2x2(ref double a, ref double b, ref double c, ref double d, ref double rt1r, ref double rt1i, ref double rt2r, ref double rt2i, ref double cs, ref double sn)
	{
		double aa = 0.0;
		double bb = 0.0;
		double cc = 0.0;
		double dd = 0.0;
		double bcmax = 0.0;
		double bcmis = 0.0;
		double cs1 = 0.0;
		double sn1 = 0.0;
		double sac = 0.0;
		double scale = 0.0;
		double temp = 0.0;
		double p = 0.0;
		double sigma = 0.0;
		double tau = 0.0;
		double z = 0.0;
		// A machine precision value, used below to tell real eigenvalues from a complex or nearly
		// equal pair.
		double eps = this.evaluator.GetMachineParameter(StringLookup.GetString(1159766500));
		// c already 0 means the matrix is upper triangular, so the identity rotation suffices.
		if (c == 0.0)
		{
			cs = 1.0;
			sn = 0.0;
		}
		else if (b == 0.0)
		{
			// With b = 0, a quarter turn swaps a and d and moves −c into b, giving upper
			// triangular form.
			cs = 0.0;
			sn = 1.0;
			temp = d;
			d = a;
			a = temp;
			b = -c;
			c = 0.0;
		}
		else if (a - d == 0.0 && MathUtil.CopySign(1.0, b) != MathUtil.CopySign(1.0, c))
		{
			cs = 1.0;
			sn = 0.0;
		}
		else
		{
			temp = a - d;
			p = 0.5 * temp;
			bcmax = Math.Max(Math.Abs(b), Math.Abs(c));
			// bcmis carries the sign of b·c, so bcmax·bcmis equals b·c. Dividing by `scale` keeps
			// p² + b·c from overflowing.
			bcmis = Math.Min(Math.Abs(b), Math.Abs(c)) * MathUtil.CopySign(1.0, b) * MathUtil.CopySign(1.0, c);
			scale = Math.Max(Math.Abs(p), bcmax);
			z = p / scale * p + bcmax / scale * bcmis;
			// z ≥ 4·eps means real, well-separated eigenvalues. Example: a=d=2, b=c=1 gives p=0,
			// z=1, then a=3, d=1, cs=sn=1/√2.
			if (z >= 4.0 * eps)
			{
				z = p + MathUtil.CopySign(Math.Sqrt(scale) * Math.Sqrt(z), p);
				a = d + z;
				d = d + -(bcmax / z) * bcmis;
				tau = this.numeric.Hypot(c, z);
				cs = z / tau;
				sn = c / tau;
				b = b - c;
				c = 0.0;
			}
			else
			{
				// This rotation makes the two diagonal entries equal. The code then checks whether
				// the pair is really real.
				sigma = b + c;
				tau = this.numeric.Hypot(sigma, temp);
				cs = Math.Sqrt(0.5 * (1.0 + Math.Abs(sigma) / tau));
				sn = -(p / (tau * cs)) * MathUtil.CopySign(1.0, sigma);
				aa = a * cs + b * sn;
				bb = -a * sn + b * cs;
				cc = c * cs + d * sn;
				dd = -c * sn + d * cs;
				a = aa * cs + cc * sn;
				b = bb * cs + dd * sn;
				c = -aa * sn + cc * cs;
				d = -bb * sn + dd * cs;
				temp = 0.5 * (a + d);
				a = temp;
				d = temp;
				if (c != 0.0)
				{
					if (b != 0.0)
					{
						// Equal signs of b and c mean real eigenvalues temp ± √(b·c). A second
						// rotation triangularizes the matrix and is merged into cs, sn.
						if (MathUtil.CopySign(1.0, b) == MathUtil.CopySign(1.0, c))
						{
							double sab = Math.Sqrt(Math.Abs(b));
							sac = Math.Sqrt(Math.Abs(c));
							p = MathUtil.CopySign(sab * sac, c);
							tau = 1.0 / Math.Sqrt(Math.Abs(b + c));
							a = temp + p;
							d = temp - p;
							b = b - c;
							c = 0.0;
							cs1 = sab * tau;
							sn1 = sac * tau;
							temp = cs * cs1 - sn * sn1;
							sn = cs * sn1 + sn * cs1;
							cs = temp;
						}
					}
					else
					{
						// If b became 0, a quarter turn moves c into b as in the b = 0 case above.
						b = -c;
						c = 0.0;
						temp = cs;
						cs = -sn;
						sn = temp;
					}
				}
			}
		}
		rt1r = a;
		rt2r = d;
		if (c == 0.0)
		{
			rt1i = 0.0;
			rt2i = 0.0;
			return;
		}
		// The product of two square roots avoids overflow in b·c. Example: a=d=0, b=1, c=−1 gives
		// eigenvalues ±i.
		rt1i = Math.Sqrt(Math.Abs(b)) * Math.Sqrt(Math.Abs(c));
		rt2i = -rt1i;
	}

	private Evaluator2 evaluator;

	private NumericHelper numeric;
}
