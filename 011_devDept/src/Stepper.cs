/*
 * Merges two sorted blocks of values in d, of sizes nl and nr and separated by one extra row, into
 * n = nl + nr + 1 entries whose weights z come from vt scaled by alpha and beta. Entries whose
 * weight is within tol of zero, or whose value lies within tol of the entry kept before it, are
 * deflated, and the matching columns of u and rows of vt are rotated. Each entry is tagged in
 * coltyp as 1 (upper block), 2 (lower block), 3 (mixed by a rotation) or 4 (deflated). Kept
 * entries are packed into dsigma, z, u2 and vt2 grouped by tag, and deflated ones go to the tail
 * of d, u and vt. Every array is indexed 1-based and column-major through the precomputed offsets.
 */
using System;

internal sealed class Stepper {
    private AdapterFactory adapters;
    private MagnitudeCalculator magnitude;
    private WorkspaceBuffer workspace;
    private LayoutConverter layout;
    private ResultWriter results;
    private AuxiliaryRoutines auxiliary;
    private BoundsChecker bounds;
    private ErrorLog errors;
    
    /// <summary>
    /// Scratch counts and start slots for the four tags. They are instance fields, so every call on
    /// one instance reuses them, and the counts are zeroed before each counting pass.
    /// </summary>
    int[] typeCounts = new int[4];
    int[] typeStarts = new int[4];

    public Stepper(AdapterFactory adapters, MagnitudeCalculator magnitude, WorkspaceBuffer workspace, LayoutConverter layout, ResultWriter results, AuxiliaryRoutines auxiliary, BoundsChecker bounds, ErrorLog errors) {
        this.adapters = adapters;
        this.magnitude = magnitude;
        this.workspace = workspace;
        this.layout = layout;
        this.results = results;
        this.auxiliary = auxiliary;
        this.bounds = bounds;
        this.errors = errors;
    }
    
    /// <summary>
    /// One Context is shared by the machine parameters, reader, estimator and pipeline. One
    /// StringMatcher is shared by the adapter factory, the layout converter and the auxiliary
    /// routines.
    /// </summary>
    public Stepper() {
        StringMatcher matcher = new StringMatcher();
        Context context = new Context();
        MagnitudeCalculator calculator = new MagnitudeCalculator();
        WorkspaceBuffer buffer = new WorkspaceBuffer();
        ResultWriter writer = new ResultWriter();
        BoundsChecker checker = new BoundsChecker();
        ErrorLog log = new ErrorLog();
        
        MachineParameters machine = new MachineParameters(context);
        ArrayReader reader = new ArrayReader(context);
        LevelEstimator estimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machine, reader, estimator);
        AdapterFactory factory = new AdapterFactory(matcher, pipeline);
        
        LayoutConverter converter = new LayoutConverter(matcher);
        AuxiliaryRoutines routines = new AuxiliaryRoutines(matcher);
        
        adapters = factory;
        magnitude = calculator;
        workspace = buffer;
        layout = converter;
        results = writer;
        auxiliary = routines;
        bounds = checker;
        errors = log;
    }

    public void Solve(int nl, int nr, int sqre, ref int k, ref double[] d, int dOffset, ref double[] z, int zOffset, double alpha, double beta,
        ref double[] u, int uOffset, int ldu, ref double[] vt, int vtOffset, int ldvt, ref double[] dsigma, int dsigmaOffset, ref double[] u2, int u2Offset, int ldu2,
        ref double[] vt2, int vt2Offset, int ldvt2, ref int[] idxp, int idxpOffset, ref int[] idx, int idxOffset, ref int[] idxc, int idxcOffset, ref int[] idxq,
        int idxqOffset, ref int[] coltyp, int coltypOffset, ref int info) {
        // Each offset subtracts 1, plus one leading dimension for matrices, so x[i + xOff] and x[i
        // + j*ld + xOff] address 1-based element i, or row i of column j, starting at the caller's
        // offset.
        int dOff = -1 + dOffset, zOff = -1 + zOffset, uOff = -1 - ldu + uOffset;
        int vtOff = -1 - ldvt + vtOffset, dsigmaOff = -1 + dsigmaOffset, u2Off = -1 - ldu2 + u2Offset;
        int vt2Off = -1 - ldvt2 + vt2Offset, idxpOff = -1 + idxpOffset, idxOff = -1 + idxOffset;
        int idxcOff = -1 + idxcOffset, idxqOff = -1 + idxqOffset, coltypOff = -1 + coltypOffset;
        double cosine = 0d, sine = 0d;
        
        info = 0;
        
        // Argument codes are the negated position of the bad argument, and the dimension checks
        // that follow can replace an earlier code. Any nonzero code is reported as a positive
        // number, and the method returns before touching the arrays.
        if (nl < 1) {
            info = -1;
        } else if (nr < 1) {
            info = -2;
        } else if ((sqre != 1) && (sqre != 0)) {
            info = -3;
        }
        
        // Example: nl = 2, nr = 3 and sqre = 1 give n = 6, m = 7, nlp1 = 3 and nlp2 = 4.
        int n = nl + nr + 1;
        int m = n + sqre;
        
        if (ldu < n) {
            info = -10;
        } else if (ldvt < m) {
            info = -12;
        } else if (ldu2 < n) {
            info = -15;
        } else if (ldvt2 < m) {
            info = -17;
        }
        
        if (info != 0) {
            errors.ReportIllegalValue(StringResources.GetString(923159323), -info);
            return;
        }
        
        int nlp1 = nl + 1;
        int nlp2 = nl + 2;
        
        double z1 = alpha * vt[nlp1 + nlp1 * ldvt + vtOff];
        z[1 + zOff] = z1;
        
        int row = nlp1 * ldvt + vtOff;
        int i = nl;
        // Runs downward so that each d and idxq entry is read before it is overwritten while
        // moving up one slot, which frees slot 1. The upper block's idxq values grow by 1 to
        // match.
        while (i >= 1) {
            z[i + 1 + zOff] = alpha * vt[i + row];
            d[i + 1 + dOff] = d[i + dOff];
            idxq[i + 1 + idxqOff] = idxq[i + idxqOff] + 1;
            --i;
        }
        
        row = nlp2 * ldvt + vtOff;
        i = nlp2;
        while (i <= m) {
            z[i + zOff] = beta * vt[i + row];
            ++i;
        }
        
        i = 2;
        while (i <= nlp1) {
            coltyp[i + coltypOff] = 1;
            ++i;
        }
        
        i = nlp2;
        while (i <= n) {
            coltyp[i + coltypOff] = 2;
            ++i;
        }
        
        // Lower-block indexes become global by adding nlp1, which is the upper block's size plus
        // the separating row.
        i = nlp2;
        while (i <= n) {
            idxq[i + idxqOff] += nlp1;
            ++i;
        }
        
        // Gathers d, z and coltyp in idxq order into dsigma, the first column of u2 and idxc,
        // which serve here as temporaries.
        i = 2;
        while (i <= n) {
            int source = idxq[i + idxqOff];
            dsigma[i + dsigmaOff] = d[source + dOff];
            u2[i + ldu2 + u2Off] = z[source + zOff];
            idxc[i + idxcOff] = coltyp[source + coltypOff];
            ++i;
        }

        // idx receives an ordering of the nl + nr entries that start at position 2. It is relative
        // to that position, which is why the next loop reads 1 + idx[...].
        results.MergeSorted(nl, nr, dsigma, 2 + dsigmaOff, 1, 1, ref idx, 2 + idxOff);
        
        i = 2;
        while (i <= n) {
            int source = 1 + idx[i + idxOff];
            d[i + dOff] = dsigma[source + dsigmaOff];
            z[i + zOff] = u2[source + ldu2 + u2Off];
            coltyp[i + coltypOff] = idxc[source + idxcOff];
            ++i;
        }
        
        // tol = 8 * eps * max(|d(n)|, |alpha|, |beta|). With eps = 1e-16, alpha = 1, beta = 0.5
        // and d(n) = 10, tol is 8e-15.
        double eps = adapters.GetParameter(StringResources.GetString(923160827));
        double tol = Math.Max(Math.Abs(alpha), Math.Abs(beta));
        tol = 8.0 * eps * Math.Max(Math.Abs(d[n + dOff]), tol);
        // k starts at 1 because slot 1 is reserved for the extra row. Kept entries take slots 2 to
        // k, and deflated ones are stored downward from n through k2.
        k = 1;
        
        int k2 = n + 1;
        int jprev = 0;
        bool allDeflated = false;
        int j = 2;
        // Leading entries with negligible z are deflated until the first usable jprev appears. If
        // none appears, every entry from 2 to n is deflated and the pairing loop is skipped.
        while (j <= n) {
            if (Math.Abs(z[j + zOff]) > tol) {
                jprev = j;
                break;
            }
            k2--;
            idxp[k2 + idxpOff] = j;
            coltyp[j + coltypOff] = 4;
            if (j == n) {
                allDeflated = true;
            }
            ++j;
        }
        
        if (!allDeflated) {
            j = jprev + 1;
            while (j <= n) {
                if (Math.Abs(z[j + zOff]) <= tol) {
                    k2--;
                    idxp[k2 + idxpOff] = j;
                    coltyp[j + coltypOff] = 4;
                } else if (Math.Abs(d[j + dOff] - d[jprev + dOff]) <= tol) {
                    sine = z[jprev + zOff];
                    cosine = z[j + zOff];
                    double tau = magnitude.Hypot(cosine, sine);
                    cosine = cosine / tau;
                    sine = -sine / tau;
                    z[j + zOff] = tau;
                    z[jprev + zOff] = 0;
                    
                    // Maps both positions back to their original columns. Upper-block indexes were
                    // raised by one during the shift, so they are lowered again here.
                    int columnPrev = idxq[idx[jprev + idxOff] + 1 + idxqOff];
                    int column = idxq[idx[j + idxOff] + 1 + idxqOff];
                    if (columnPrev <= nlp1) {
                        columnPrev = columnPrev - 1;
                    }
                    if (column <= nlp1) {
                        column = column - 1;
                    }
                    
                    bounds.ApplyRotation(n, ref u, 1 + columnPrev * ldu + uOff, 1, ref u, 1 + column * ldu + uOff, 1, cosine, sine);
                    bounds.ApplyRotation(m, ref vt, columnPrev + ldvt + vtOff, ldvt, ref vt, column + ldvt + vtOff, ldvt, cosine, sine);
                    
                    // When the rotation mixes an upper column with a lower one, the surviving
                    // entry is tagged 3.
                    if (coltyp[j + coltypOff] != coltyp[jprev + coltypOff]) {
                        coltyp[j + coltypOff] = 3;
                    }
                    
                    coltyp[jprev + coltypOff] = 4;
                    k2--;
                    idxp[k2 + idxpOff] = jprev;
                    jprev = j;
                } else {
                    // No deflation: jprev is final, so it is packed into slot k of dsigma, the
                    // first column of u2 and idxp.
                    k = k + 1;
                    u2[k + ldu2 + u2Off] = z[jprev + zOff];
                    dsigma[k + dsigmaOff] = d[jprev + dOff];
                    idxp[k + idxpOff] = jprev;
                    jprev = j;
                }
                ++j;
            }

            // The last jprev has no successor to compare with, so it is always kept.
            k = k + 1;
            u2[k + ldu2 + u2Off] = z[jprev + zOff];
            dsigma[k + dsigmaOff] = d[jprev + dOff];
            idxp[k + idxpOff] = jprev;
        }
        
        j = 1;
        while (j <= 4) {
            typeCounts[j - 1] = 0;
            ++j;
        }
        
        // Counts the tags over positions 2 to n. typeStarts then gives each group's first slot in
        // idxc: counts 2, 1, 1, 1 give starts 2, 4, 5, 6.
        j = 2;
        while (j <= n) {
            typeCounts[coltyp[j + coltypOff] - 1]++;
            ++j;
        }
        
        typeStarts[0] = 2;
        typeStarts[1] = 2 + typeCounts[0];
        typeStarts[2] = typeStarts[1] + typeCounts[1];
        typeStarts[3] = typeStarts[2] + typeCounts[2];
        
        // A counting sort that places positions in idxc grouped by tags 1, 2, 3 and 4, keeping
        // their idxp order within each group.
        j = 2;
        while (j <= n) {
            int type = coltyp[idxp[j + idxpOff] + coltypOff];
            idxc[typeStarts[type - 1] + idxcOff] = j;
            typeStarts[type - 1]++;
            ++j;
        }
        
        // Fills dsigma from idxp and copies the u column and vt row chosen through idxc into slot
        // j of u2 and vt2, so those blocks come out grouped by tag.
        j = 2;
        while (j <= n) {
            dsigma[j + dsigmaOff] = d[idxp[j + idxpOff] + dOff];
            int column = idxq[idx[idxp[idxc[j + idxcOff] + idxpOff] + idxOff] + 1 + idxqOff];
            if (column <= nlp1) {
                column = column - 1;
            }
            
            workspace.CopyVector(n, u, 1 + column * ldu + uOff, 1, ref u2, 1 + j * ldu2 + u2Off, 1);
            workspace.CopyVector(m, vt, column + ldvt + vtOff, ldvt, ref vt2, j + ldvt2 + vt2Off, ldvt2);
            ++j;
        }
        
        // dsigma(1) is set to zero, and dsigma(2) is raised to tol/2 when its magnitude is at most
        // tol/2.
        dsigma[1 + dsigmaOff] = 0;
        double halfTol = tol / 2.0;
        
        if (Math.Abs(dsigma[2 + dsigmaOff]) <= halfTol) {
            dsigma[2 + dsigmaOff] = halfTol;
        }
        
        // With sqre = 1, the extra weight z(m) is folded into z(1) by a rotation whose cosine and
        // sine are applied to vt below. A combined weight at or below tol is replaced by tol, and
        // an identity rotation is used.
        if (m > n) {
            z[1 + zOff] = magnitude.Hypot(z1, z[m + zOff]);
            
            if (z[1 + zOff] <= tol) {
                cosine = 1;
                sine = 0;
                z[1 + zOff] = tol;
            } else {
                cosine = z1 / z[1 + zOff];
                sine = z[m + zOff] / z[1 + zOff];
            }
        } else if (Math.Abs(z1) <= tol) {
            z[1 + zOff] = tol;
        } else {
            z[1 + zOff] = z1;
        }

        // Moves the kept weights from the first column of u2 back into z(2..k). That column is
        // then reset to zeros with a single 1 at row nlp1.
        workspace.CopyVector(k - 1, u2, 2 + ldu2 + u2Off, 1, ref z, 2 + zOff, 1);
        auxiliary.FillBand(StringResources.GetString(923160851), n, 1, 0d, 0d, ref u2, u2Offset, ldu2);
        
        u2[nlp1 + ldu2 + u2Off] = 1;
        
        // Applies the same rotation to rows nlp1 and m of vt and writes the rotated row nlp1 into
        // row 1 of vt2. Without the extra row, row nlp1 is copied unchanged.
        if (m > n) {
            i = 1;
            while (i <= nlp1) {
                vt[m + i * ldvt + vtOff] = -sine * vt[nlp1 + i * ldvt + vtOff];
                vt2[1 + i * ldvt2 + vt2Off] = cosine * vt[nlp1 + i * ldvt + vtOff];
                ++i;
            }
            
            i = nlp2;
            while (i <= m) {
                vt2[1 + i * ldvt2 + vt2Off] = sine * vt[m + i * ldvt + vtOff];
                vt[m + i * ldvt + vtOff] *= cosine;
                ++i;
            }
        } else {
            workspace.CopyVector(m, vt, nlp1 + ldvt + vtOff, ldvt, ref vt2, 1 + ldvt2 + vt2Off, ldvt2);
        }
        
        if (m > n) {
            workspace.CopyVector(m, vt, m + ldvt + vtOff, ldvt, ref vt2, m + ldvt2 + vt2Off, ldvt2);
        }
        
        // Deflated values, together with the u2 columns and vt2 rows beyond k, are copied back to
        // the tail of d, u and vt.
        if (n > k) {
            workspace.CopyVector(n - k, dsigma, k + 1 + dsigmaOff, 1, ref d, k + 1 + dOff, 1);
            
            layout.Copy(StringResources.GetString(923160851), n, n - k, u2, 1 + (k + 1) * ldu2 + u2Off, ldu2,
                    ref u, 1 + (k + 1) * ldu + uOff, ldu);
            
            layout.Copy(StringResources.GetString(923160851), n - k, m, vt2, k + 1 + ldvt2 + vt2Off, ldvt2,
                    ref vt, k + 1 + ldvt + vtOff, ldvt);
        }
        
        // On return, the first four coltyp entries hold the size of each tag group in place of the
        // per-entry tags.
        j = 1;
        while (j <= 4) {
            coltyp[j + coltypOff] = typeCounts[j - 1];
            ++j;
        }
    }
}
