/// <summary>
/// Schur factorization of a real 2 x 2 nonsymmetric matrix [a b; c d] in standard form: on return
/// [a b; c d] = [cs -sn; sn cs]' * old * [cs -sn; sn cs], with either c = 0 (real eigenvalues a
/// and d) or a = d and b * c &lt; 0 (complex pair a +- sqrt(|b c|) i).
/// </summary>
internal sealed class ColumnIndex
{
    private AdapterFactory adapterFactory;
    private MagnitudeCalculator magnitude;

    public ColumnIndex(AdapterFactory adapterFactory, MagnitudeCalculator magnitude)
    {
        this.adapterFactory = adapterFactory;
        this.magnitude = magnitude;
    }

    public void Standardize(ref double a, ref double b, ref double c, ref double d, ref double rt1r, ref double rt1i, ref double rt2r, ref double rt2i, ref double cs, ref double sn)
    {
        double eps = adapterFactory.GetParameter("P");
        if (c == 0.0)
        {
            cs = 1.0;
            sn = 0.0;
        }
        else if (b == 0.0)
        {
            // Swap rows and columns.
            cs = 0.0;
            sn = 1.0;
            double temp = d;
            d = a;
            a = temp;
            b = -c;
            c = 0.0;
        }
        else if (a - d == 0.0 && Sign(1.0, b) != Sign(1.0, c))
        {
            cs = 1.0;
            sn = 0.0;
        }
        else
        {
            double temp = a - d;
            double p = 0.5 * temp;
            double bcmax = System.Math.Max(System.Math.Abs(b), System.Math.Abs(c));
            double bcmis = System.Math.Min(System.Math.Abs(b), System.Math.Abs(c)) * Sign(1.0, b) * Sign(1.0, c);
            double scale = System.Math.Max(System.Math.Abs(p), bcmax);
            double z = p / scale * p + bcmax / scale * bcmis;
            if (z >= 4.0 * eps)
            {
                // Real eigenvalues: compute a and d.
                z = p + Sign(System.Math.Sqrt(scale) * System.Math.Sqrt(z), p);
                a = d + z;
                d -= bcmax / z * bcmis;
                double tau = magnitude.Hypot(c, z);
                cs = z / tau;
                sn = c / tau;
                b -= c;
                c = 0.0;
            }
            else
            {
                // Complex or almost equal real eigenvalues: make the diagonal elements equal.
                double sigma = b + c;
                double tau = magnitude.Hypot(sigma, temp);
                cs = System.Math.Sqrt(0.5 * (1.0 + System.Math.Abs(sigma) / tau));
                sn = -(p / (tau * cs)) * Sign(1.0, sigma);
                double aa = a * cs + b * sn;
                double bb = -a * sn + b * cs;
                double cc = c * cs + d * sn;
                double dd = -c * sn + d * cs;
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
                        if (Sign(1.0, b) == Sign(1.0, c))
                        {
                            // Real eigenvalues: reduce to upper triangular form.
                            double sab = System.Math.Sqrt(System.Math.Abs(b));
                            double sac = System.Math.Sqrt(System.Math.Abs(c));
                            p = Sign(sab * sac, c);
                            tau = 1.0 / System.Math.Sqrt(System.Math.Abs(b + c));
                            a = temp + p;
                            d = temp - p;
                            b -= c;
                            c = 0.0;
                            double cs1 = sab * tau;
                            double sn1 = sac * tau;
                            temp = cs * cs1 - sn * sn1;
                            sn = cs * sn1 + sn * cs1;
                            cs = temp;
                        }
                    }
                    else
                    {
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
        }
        else
        {
            rt1i = System.Math.Sqrt(System.Math.Abs(b)) * System.Math.Sqrt(System.Math.Abs(c));
            rt2i = -rt1i;
        }
    }

    private static double Sign(double value, double sign)
    {
        return sign >= 0.0 ? System.Math.Abs(value) : -System.Math.Abs(value);
    }
}
