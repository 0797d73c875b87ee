using System;

/// <summary>
/// Eigenvalues and, when asked, the Schur form T of an upper Hessenberg matrix by the double-shift
/// QR algorithm, one small bulge at a time (the kernel the blocked solvers fall back on for small
/// windows). Rows and columns ilo..ihi are worked on; the transforms are also applied to rows
/// iloz..ihiz of z when wantZ. Offsets are the array index of element (1, 1).
/// </summary>
internal sealed class BandLowerSolver
{
    private AdapterFactory adapterFactory;
    private WorkspaceBuffer workspace;
    private ScaleNormalizer scaleNormalizer;
    private ColumnIndex columnIndex;
    private Dispatcher2 dispatcher;
    private BoundsChecker bounds;
    private double[] v = new double[3];

    public BandLowerSolver(AdapterFactory adapterFactory, WorkspaceBuffer workspace, ScaleNormalizer scaleNormalizer, ColumnIndex columnIndex, Dispatcher2 dispatcher, BoundsChecker bounds)
    {
        this.adapterFactory = adapterFactory;
        this.workspace = workspace;
        this.scaleNormalizer = scaleNormalizer;
        this.columnIndex = columnIndex;
        this.dispatcher = dispatcher;
        this.bounds = bounds;
    }

    /// <summary>
    /// On return info is 0, or i &gt; 0 when the eigenvalues ilo..i could not all be found within
    /// 30 * max(10, ihi - ilo + 1) iterations; eigenvalues i+1..ihi are then in wr and wi.
    /// </summary>
    public void ComputeSchurForm(bool wantT, bool wantZ, int n, int ilo, int ihi, ref double[] h, int hOffset, int ldh, ref double[] wr, int wrOffset, ref double[] wi, int wiOffset, int iloz, int ihiz, ref double[] z, int zOffset, int ldz, ref int info)
    {
        const double dat1 = 0.75, dat2 = -0.4375;
        const int exceptionalShift = 10;
        int hBase = -1 - ldh + hOffset;
        int zBase = -1 - ldz + zOffset;
        int wrBase = -1 + wrOffset;
        int wiBase = -1 + wiOffset;

        info = 0;
        if (n == 0)
        {
            return;
        }
        if (ilo == ihi)
        {
            wr[ilo + wrBase] = h[ilo + ilo * ldh + hBase];
            wi[ilo + wiBase] = 0.0;
            return;
        }
        // Entries below the first subdiagonal are cleared.
        for (int j = ilo; j <= ihi - 3; j++)
        {
            h[j + 2 + j * ldh + hBase] = 0.0;
            h[j + 3 + j * ldh + hBase] = 0.0;
        }
        if (ilo <= ihi - 2)
        {
            h[ihi + (ihi - 2) * ldh + hBase] = 0.0;
        }
        int nh = ihi - ilo + 1;
        int nz = ihiz - iloz + 1;
        double safeMin = adapterFactory.GetParameter("S");
        double safeMax = 1.0 / safeMin;
        scaleNormalizer.Normalize(ref safeMin, ref safeMax);
        double ulp = adapterFactory.GetParameter("P");
        double smallNum = safeMin * (nh / ulp);

        // i1 and i2 bound the columns and rows the transforms touch: all of H when the Schur form
        // is wanted, else only the active block.
        int i1 = 0, i2 = 0;
        if (wantT)
        {
            i1 = 1;
            i2 = n;
        }
        int itMax = 30 * Math.Max(10, nh);
        int deflations = 0;
        int i = ihi;
        while (i >= ilo)
        {
            int l = ilo;
            bool converged = false;
            for (int its = 0; its <= itMax; its++)
            {
                // A single small subdiagonal element splits the matrix.
                int k;
                for (k = i; k >= l + 1; k--)
                {
                    double hkk1 = Math.Abs(h[k + (k - 1) * ldh + hBase]);
                    if (hkk1 <= smallNum)
                    {
                        break;
                    }
                    double tst = Math.Abs(h[k - 1 + (k - 1) * ldh + hBase]) + Math.Abs(h[k + k * ldh + hBase]);
                    if (tst == 0.0)
                    {
                        if (k - 2 >= ilo)
                        {
                            tst += Math.Abs(h[k - 1 + (k - 2) * ldh + hBase]);
                        }
                        if (k + 1 <= ihi)
                        {
                            tst += Math.Abs(h[k + 1 + k * ldh + hBase]);
                        }
                    }
                    // Conservative small-subdiagonal test of Ahues and Kahan.
                    if (hkk1 <= ulp * tst)
                    {
                        double hk1k = Math.Abs(h[k - 1 + k * ldh + hBase]);
                        double ab = Math.Max(hkk1, hk1k);
                        double ba = Math.Min(hkk1, hk1k);
                        double diff = Math.Abs(h[k - 1 + (k - 1) * ldh + hBase] - h[k + k * ldh + hBase]);
                        double hkk = Math.Abs(h[k + k * ldh + hBase]);
                        double aa = Math.Max(hkk, diff);
                        double bb = Math.Min(hkk, diff);
                        double s0 = aa + ab;
                        if (ba * (ab / s0) <= Math.Max(smallNum, ulp * (bb * (aa / s0))))
                        {
                            break;
                        }
                    }
                }
                l = k;
                if (l > ilo)
                {
                    h[l + (l - 1) * ldh + hBase] = 0.0;
                }
                // One or two eigenvalues have split off.
                if (l >= i - 1)
                {
                    converged = true;
                    break;
                }
                deflations++;
                if (!wantT)
                {
                    i1 = l;
                    i2 = i;
                }

                double h11, h12, h21, h22, s;
                if (deflations % (2 * exceptionalShift) == 0)
                {
                    s = Math.Abs(h[i + (i - 1) * ldh + hBase]) + Math.Abs(h[i - 1 + (i - 2) * ldh + hBase]);
                    h11 = dat1 * s + h[i + i * ldh + hBase];
                    h12 = dat2 * s;
                    h21 = s;
                    h22 = h11;
                }
                else if (deflations % exceptionalShift == 0)
                {
                    s = Math.Abs(h[l + 1 + l * ldh + hBase]) + Math.Abs(h[l + 2 + (l + 1) * ldh + hBase]);
                    h11 = dat1 * s + h[l + l * ldh + hBase];
                    h12 = dat2 * s;
                    h21 = s;
                    h22 = h11;
                }
                else
                {
                    // The shifts are the eigenvalues of the trailing 2 x 2 block.
                    h11 = h[i - 1 + (i - 1) * ldh + hBase];
                    h21 = h[i + (i - 1) * ldh + hBase];
                    h12 = h[i - 1 + i * ldh + hBase];
                    h22 = h[i + i * ldh + hBase];
                }
                s = Math.Abs(h11) + Math.Abs(h12) + Math.Abs(h21) + Math.Abs(h22);
                double rt1r, rt1i, rt2r, rt2i;
                if (s == 0.0)
                {
                    rt1r = 0.0;
                    rt1i = 0.0;
                    rt2r = 0.0;
                    rt2i = 0.0;
                }
                else
                {
                    h11 /= s;
                    h21 /= s;
                    h12 /= s;
                    h22 /= s;
                    double tr = (h11 + h22) / 2.0;
                    double det = (h11 - tr) * (h22 - tr) - h12 * h21;
                    double rtdisc = Math.Sqrt(Math.Abs(det));
                    if (det >= 0.0)
                    {
                        // Complex conjugate shifts.
                        rt1r = tr * s;
                        rt2r = rt1r;
                        rt1i = rtdisc * s;
                        rt2i = -rt1i;
                    }
                    else
                    {
                        // Real shifts: both are the one closer to h22.
                        rt1r = tr + rtdisc;
                        rt2r = tr - rtdisc;
                        if (Math.Abs(rt1r - h22) <= Math.Abs(rt2r - h22))
                        {
                            rt1r *= s;
                            rt2r = rt1r;
                        }
                        else
                        {
                            rt2r *= s;
                            rt1r = rt2r;
                        }
                        rt1i = 0.0;
                        rt2i = 0.0;
                    }
                }

                // Two consecutive small subdiagonal elements give where the bulge starts.
                int m;
                for (m = i - 2; m >= l; m--)
                {
                    double h21s = h[m + 1 + m * ldh + hBase];
                    double hmm = h[m + m * ldh + hBase];
                    s = Math.Abs(hmm - rt2r) + Math.Abs(rt2i) + Math.Abs(h21s);
                    h21s = h[m + 1 + m * ldh + hBase] / s;
                    v[0] = h21s * h[m + (m + 1) * ldh + hBase] + (hmm - rt1r) * ((hmm - rt2r) / s) - rt1i * (rt2i / s);
                    v[1] = h21s * (hmm + h[m + 1 + (m + 1) * ldh + hBase] - rt1r - rt2r);
                    v[2] = h21s * h[m + 2 + (m + 1) * ldh + hBase];
                    s = Math.Abs(v[0]) + Math.Abs(v[1]) + Math.Abs(v[2]);
                    v[0] /= s;
                    v[1] /= s;
                    v[2] /= s;
                    if (m == l)
                    {
                        break;
                    }
                    double h00 = Math.Abs(h[m + (m - 1) * ldh + hBase]) * (Math.Abs(v[1]) + Math.Abs(v[2]));
                    double h01 = Math.Abs(v[0]) * (Math.Abs(h[m - 1 + (m - 1) * ldh + hBase]) + Math.Abs(hmm) + Math.Abs(h[m + 1 + (m + 1) * ldh + hBase]));
                    if (h00 <= ulp * h01)
                    {
                        break;
                    }
                }

                // Double-shift QR step: chase the bulge from m down to i.
                for (k = m; k <= i - 1; k++)
                {
                    int nr = Math.Min(3, i - k + 1);
                    if (k > m)
                    {
                        workspace.CopyVector(nr, h, k + (k - 1) * ldh + hBase, 1, ref v, 0, 1);
                    }
                    double t1 = 0.0;
                    dispatcher.GenerateReflector(nr, ref v[0], ref v, 1, 1, ref t1);
                    if (k > m)
                    {
                        h[k + (k - 1) * ldh + hBase] = v[0];
                        h[k + 1 + (k - 1) * ldh + hBase] = 0.0;
                        if (k < i - 1)
                        {
                            h[k + 2 + (k - 1) * ldh + hBase] = 0.0;
                        }
                    }
                    else if (m > l)
                    {
                        // Scaling rather than negating keeps the sign right when v[1] and v[2]
                        // underflow.
                        h[k + (k - 1) * ldh + hBase] *= 1.0 - t1;
                    }
                    double v2 = v[1];
                    double t2 = t1 * v2;
                    if (nr == 3)
                    {
                        double v3 = v[2];
                        double t3 = t1 * v3;
                        for (int j = k; j <= i2; j++)
                        {
                            double sum = h[k + j * ldh + hBase] + v2 * h[k + 1 + j * ldh + hBase] + v3 * h[k + 2 + j * ldh + hBase];
                            h[k + j * ldh + hBase] -= sum * t1;
                            h[k + 1 + j * ldh + hBase] -= sum * t2;
                            h[k + 2 + j * ldh + hBase] -= sum * t3;
                        }
                        int last = Math.Min(k + 3, i);
                        for (int j = i1; j <= last; j++)
                        {
                            double sum = h[j + k * ldh + hBase] + v2 * h[j + (k + 1) * ldh + hBase] + v3 * h[j + (k + 2) * ldh + hBase];
                            h[j + k * ldh + hBase] -= sum * t1;
                            h[j + (k + 1) * ldh + hBase] -= sum * t2;
                            h[j + (k + 2) * ldh + hBase] -= sum * t3;
                        }
                        if (wantZ)
                        {
                            for (int j = iloz; j <= ihiz; j++)
                            {
                                double sum = z[j + k * ldz + zBase] + v2 * z[j + (k + 1) * ldz + zBase] + v3 * z[j + (k + 2) * ldz + zBase];
                                z[j + k * ldz + zBase] -= sum * t1;
                                z[j + (k + 1) * ldz + zBase] -= sum * t2;
                                z[j + (k + 2) * ldz + zBase] -= sum * t3;
                            }
                        }
                    }
                    else if (nr == 2)
                    {
                        for (int j = k; j <= i2; j++)
                        {
                            double sum = h[k + j * ldh + hBase] + v2 * h[k + 1 + j * ldh + hBase];
                            h[k + j * ldh + hBase] -= sum * t1;
                            h[k + 1 + j * ldh + hBase] -= sum * t2;
                        }
                        for (int j = i1; j <= i; j++)
                        {
                            double sum = h[j + k * ldh + hBase] + v2 * h[j + (k + 1) * ldh + hBase];
                            h[j + k * ldh + hBase] -= sum * t1;
                            h[j + (k + 1) * ldh + hBase] -= sum * t2;
                        }
                        if (wantZ)
                        {
                            for (int j = iloz; j <= ihiz; j++)
                            {
                                double sum = z[j + k * ldz + zBase] + v2 * z[j + (k + 1) * ldz + zBase];
                                z[j + k * ldz + zBase] -= sum * t1;
                                z[j + (k + 1) * ldz + zBase] -= sum * t2;
                            }
                        }
                    }
                }
            }

            if (!converged)
            {
                // No convergence within the remaining iterations.
                info = i;
                return;
            }

            if (l == i)
            {
                // One real eigenvalue has converged.
                wr[i + wrBase] = h[i + i * ldh + hBase];
                wi[i + wiBase] = 0.0;
            }
            else if (l == i - 1)
            {
                // A pair has converged: put the 2 x 2 block in standard form and apply the
                // rotation to the rest of H and to Z.
                double cs = 0.0, sn = 0.0;
                columnIndex.Standardize(ref h[i - 1 + (i - 1) * ldh + hBase], ref h[i - 1 + i * ldh + hBase], ref h[i + (i - 1) * ldh + hBase], ref h[i + i * ldh + hBase], ref wr[i - 1 + wrBase], ref wi[i - 1 + wiBase], ref wr[i + wrBase], ref wi[i + wiBase], ref cs, ref sn);
                if (wantT)
                {
                    if (i2 > i)
                    {
                        bounds.ApplyRotation(i2 - i, ref h, i - 1 + (i + 1) * ldh + hBase, ldh, ref h, i + (i + 1) * ldh + hBase, ldh, cs, sn);
                    }
                    bounds.ApplyRotation(i - i1 - 1, ref h, i1 + (i - 1) * ldh + hBase, 1, ref h, i1 + i * ldh + hBase, 1, cs, sn);
                }
                if (wantZ)
                {
                    bounds.ApplyRotation(nz, ref z, iloz + (i - 1) * ldz + zBase, 1, ref z, iloz + i * ldz + zBase, 1, cs, sn);
                }
            }
            deflations = 0;
            i = l - 1;
        }
    }
}
