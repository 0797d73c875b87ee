/// <summary>
/// Eigenvalues of a symmetric tridiagonal matrix (diagonal d, off-diagonal e, order n) by the
/// square-root-free QL/QR iteration: on return d holds the eigenvalues in ascending order and e is
/// destroyed. info is 0, minus the position of a bad argument, or the number of off-diagonal
/// elements that did not converge within 30 n iterations.
/// </summary>
internal sealed class Filter
{
    private const int MaxIterations = 30;

    private AdapterFactory adapterFactory;
    private Aggregator aggregator;
    private MagnitudeCalculator magnitude;
    private Counter counter;
    private Initializer initializer;
    private Normalizer normalizer;
    private ErrorLog log;

    public Filter(AdapterFactory adapterFactory, Aggregator aggregator, MagnitudeCalculator magnitude, Counter counter, Initializer initializer, Normalizer normalizer, ErrorLog log)
    {
        this.adapterFactory = adapterFactory;
        this.aggregator = aggregator;
        this.magnitude = magnitude;
        this.counter = counter;
        this.initializer = initializer;
        this.normalizer = normalizer;
        this.log = log;
    }

    public void ComputeEigenvalues(int n, ref double[] d, int dOffset, ref double[] e, int eOffset, ref int info)
    {
        int ds = -1 + dOffset;
        int es = -1 + eOffset;
        info = 0;
        if (n < 0)
        {
            info = -1;
            log.ReportIllegalValue("DSTERF", -info);
            return;
        }
        if (n <= 1)
        {
            return;
        }
        double eps = adapterFactory.GetParameter("E");
        double eps2 = eps * eps;
        double safeMin = adapterFactory.GetParameter("S");
        double safeMax = 1.0 / safeMin;
        double scaledMax = System.Math.Sqrt(safeMax) / 3.0;
        double scaledMin = System.Math.Sqrt(safeMin) / eps2;
        int maxTotal = n * MaxIterations;
        int total = 0;
        int l1 = 1;
        while (l1 <= n)
        {
            // Split the matrix where an off-diagonal element is negligible.
            if (l1 > 1)
            {
                e[l1 - 1 + es] = 0.0;
            }
            int m = l1;
            for (; m <= n - 1; m++)
            {
                if (System.Math.Abs(e[m + es]) <= System.Math.Sqrt(System.Math.Abs(d[m + ds])) * System.Math.Sqrt(System.Math.Abs(d[m + 1 + ds])) * eps)
                {
                    e[m + es] = 0.0;
                    break;
                }
            }
            int l = l1;
            int lsv = l;
            int lend = m;
            int lendsv = lend;
            l1 = m + 1;
            if (lend == l)
            {
                continue;
            }

            // Scale the block l..lend.
            double anorm = aggregator.ComputeNorm("M", lend - l + 1, d, l + ds, e, l + es);
            int scaled = 0;
            if (anorm == 0.0)
            {
                continue;
            }
            if (anorm > scaledMax)
            {
                scaled = 1;
                initializer.Scale("G", 0, 0, anorm, scaledMax, lend - l + 1, 1, ref d, l + ds, n, ref info);
                initializer.Scale("G", 0, 0, anorm, scaledMax, lend - l, 1, ref e, l + es, n, ref info);
            }
            else if (anorm < scaledMin)
            {
                scaled = 2;
                initializer.Scale("G", 0, 0, anorm, scaledMin, lend - l + 1, 1, ref d, l + ds, n, ref info);
                initializer.Scale("G", 0, 0, anorm, scaledMin, lend - l, 1, ref e, l + es, n, ref info);
            }
            for (int i = l; i <= lend - 1; i++)
            {
                e[i + es] *= e[i + es];
            }

            // QL iteration when the top is larger, QR iteration otherwise.
            if (System.Math.Abs(d[lend + ds]) < System.Math.Abs(d[l + ds]))
            {
                lend = lsv;
                l = lendsv;
            }
            if (lend >= l)
            {
                while (l <= lend)
                {
                    int mm = lend;
                    for (int k = l; k <= lend - 1; k++)
                    {
                        if (System.Math.Abs(e[k + es]) <= eps2 * System.Math.Abs(d[k + ds] * d[k + 1 + ds]))
                        {
                            mm = k;
                            break;
                        }
                    }
                    if (mm < lend)
                    {
                        e[mm + es] = 0.0;
                    }
                    double p = d[l + ds];
                    if (mm == l)
                    {
                        d[l + ds] = p;
                        l++;
                        continue;
                    }
                    if (mm == l + 1)
                    {
                        double rte = System.Math.Sqrt(e[l + es]);
                        double rt1 = 0.0, rt2 = 0.0;
                        counter.SolveEigenPair(d[l + ds], rte, d[l + 1 + ds], ref rt1, ref rt2);
                        d[l + ds] = rt1;
                        d[l + 1 + ds] = rt2;
                        e[l + es] = 0.0;
                        l += 2;
                        continue;
                    }
                    if (total == maxTotal)
                    {
                        break;
                    }
                    total++;
                    Sweep(ref d, ds, ref e, es, l, mm, p, true);
                }
            }
            else
            {
                while (l >= lend)
                {
                    int mm = lend;
                    for (int k = l; k >= lend + 1; k--)
                    {
                        if (System.Math.Abs(e[k - 1 + es]) <= eps2 * System.Math.Abs(d[k + ds] * d[k - 1 + ds]))
                        {
                            mm = k;
                            break;
                        }
                    }
                    if (mm > lend)
                    {
                        e[mm - 1 + es] = 0.0;
                    }
                    double p = d[l + ds];
                    if (mm == l)
                    {
                        d[l + ds] = p;
                        l--;
                        continue;
                    }
                    if (mm == l - 1)
                    {
                        double rte = System.Math.Sqrt(e[l - 1 + es]);
                        double rt1 = 0.0, rt2 = 0.0;
                        counter.SolveEigenPair(d[l + ds], rte, d[l - 1 + ds], ref rt1, ref rt2);
                        d[l + ds] = rt1;
                        d[l - 1 + ds] = rt2;
                        e[l - 1 + es] = 0.0;
                        l -= 2;
                        continue;
                    }
                    if (total == maxTotal)
                    {
                        break;
                    }
                    total++;
                    Sweep(ref d, ds, ref e, es, l, mm, p, false);
                }
            }

            // Undo the scaling.
            if (scaled == 1)
            {
                initializer.Scale("G", 0, 0, scaledMax, anorm, lendsv - lsv + 1, 1, ref d, lsv + ds, n, ref info);
            }
            else if (scaled == 2)
            {
                initializer.Scale("G", 0, 0, scaledMin, anorm, lendsv - lsv + 1, 1, ref d, lsv + ds, n, ref info);
            }
            if (total >= maxTotal)
            {
                for (int i = 1; i <= n - 1; i++)
                {
                    if (e[i + es] != 0.0)
                    {
                        info++;
                    }
                }
                return;
            }
        }
        // Ascending order ("u" in the sort's own direction check).
        normalizer.SortInPlace("u", n, ref d, dOffset, ref info);
    }

    /// <summary>
    /// One implicit shifted sweep over l..m (QL, downward) or m..l (QR, upward) on squared
    /// off-diagonals.
    /// </summary>
    private void Sweep(ref double[] d, int ds, ref double[] e, int es, int l, int m, double p, bool ql)
    {
        int next = ql ? l + 1 : l - 1;
        double rte = System.Math.Sqrt(e[(ql ? l : l - 1) + es]);
        double sigma = (d[next + ds] - p) / (2.0 * rte);
        double r = magnitude.Hypot(sigma, 1.0);
        sigma = p - rte / (sigma + (sigma >= 0.0 ? System.Math.Abs(r) : -System.Math.Abs(r)));
        double c = 1.0;
        double s = 0.0;
        double gamma = d[m + ds] - sigma;
        p = gamma * gamma;
        if (ql)
        {
            for (int i = m - 1; i >= l; i--)
            {
                double bb = e[i + es];
                r = p + bb;
                if (i != m - 1)
                {
                    e[i + 1 + es] = s * r;
                }
                double oldc = c;
                c = p / r;
                s = bb / r;
                double oldgam = gamma;
                double alpha = d[i + ds];
                gamma = c * (alpha - sigma) - s * oldgam;
                d[i + 1 + ds] = oldgam + (alpha - gamma);
                p = c != 0.0 ? gamma * gamma / c : oldc * bb;
            }
            e[l + es] = s * p;
        }
        else
        {
            for (int i = m; i <= l - 1; i++)
            {
                double bb = e[i + es];
                r = p + bb;
                if (i != m)
                {
                    e[i - 1 + es] = s * r;
                }
                double oldc = c;
                c = p / r;
                s = bb / r;
                double oldgam = gamma;
                double alpha = d[i + 1 + ds];
                gamma = c * (alpha - sigma) - s * oldgam;
                d[i + ds] = oldgam + (alpha - gamma);
                p = c != 0.0 ? gamma * gamma / c : oldc * bb;
            }
            e[l - 1 + es] = s * p;
        }
        d[l + ds] = sigma + gamma;
    }
}
