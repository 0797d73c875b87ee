/*
 * Computes the real and imaginary parts (wr, wi) of the eigenvalues of the Hessenberg block
 * h(ilo:ihi, ilo:ihi). When wantT or wantZ is set it also updates h and z. SolveBandBlocks picks a
 * path by size. An order of 11 or less goes straight to lowerSolver.ComputeSchurForm. Larger
 * orders run a loop that alternates factorContext.DeflateWindow, which reports its results through
 * ls and ld, with reportWriter.ApplySweep; columnIndex.Standardize supplies 2-by-2 value pairs,
 * and factorPlanner or lowerSolver compute shift candidates. Tuning values come from
 * bufferPool.ResolveParameter, and a call with lwork = -1 only reports the needed workspace size
 * in work[1].
 */
using System;

#nullable disable
internal sealed class BlockSolver2
{
    private BufferPool2 bufferPool;
    private LayoutConverter layout;
    private BandLowerSolver lowerSolver;
    private ColumnIndex columnIndex;
    private FactorContext factorContext;
    private FactorPlanner factorPlanner;
    private ReportWriter reportWriter;
    /// <summary>
    /// Passed as the z array, with offset zdumOffset and leading dimension 1, to the shift solvers,
    /// which are called with wantT and wantZ both false.
    /// </summary>
    private double[] scratch = new double[1];

    public BlockSolver2(BufferPool2 bufferPool, LayoutConverter layout, BandLowerSolver lowerSolver, ColumnIndex columnIndex, FactorContext factorContext, FactorPlanner factorPlanner, ReportWriter reportWriter)
    {
        this.bufferPool = bufferPool;
        this.layout = layout;
        this.lowerSolver = lowerSolver;
        this.columnIndex = columnIndex;
        this.factorContext = factorContext;
        this.factorPlanner = factorPlanner;
        this.reportWriter = reportWriter;
    }

    /// <summary>
    /// Builds the dependencies so that each object exists before it is passed on. bufferPool,
    /// layout, lowerSolver, columnIndex and reportWriter come first because factorPlanner and
    /// factorContext take those same instances, and factorPlanner is then handed to factorContext.
    /// </summary>
    public BlockSolver2()
    {
        ArrayPool arrayPool = new ArrayPool();
        TimerSource timer = new TimerSource();
        StringMatcher matcher = new StringMatcher();
        Context context = new Context();
        WorkspaceBuffer workspace = new WorkspaceBuffer();
        ScaleNormalizer normalizer = new ScaleNormalizer();
        MagnitudeCalculator magnitude = new MagnitudeCalculator();
        VectorMath4 vectorMath = new VectorMath4();
        MatrixColumnScaler columnScaler = new MatrixColumnScaler();
        BoundsChecker bounds = new BoundsChecker();
        Buffer3 buffer = new Buffer3();
        ErrorLog errorLog = new ErrorLog();
        SumOfSquaresHelper sumOfSquares = new SumOfSquaresHelper();
        PivotFinder pivotFinder = new PivotFinder();
        VectorSwapper swapper = new VectorSwapper();
        HistoryLog history = new HistoryLog();
        this.bufferPool = new BufferPool2(arrayPool, timer);
        this.layout = new LayoutConverter(matcher);
        MachineParameters machine = new MachineParameters(context);
        ArrayReader reader = new ArrayReader(context);
        LevelEstimator levels = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machine, reader, levels);
        AdapterFactory adapters = new AdapterFactory(matcher, pipeline);
        this.columnIndex = new ColumnIndex(adapters, magnitude);
        Dispatcher2 dispatcher = new Dispatcher2(adapters, magnitude, vectorMath, columnScaler);
        this.lowerSolver = new BandLowerSolver(adapters, workspace, normalizer, this.columnIndex, dispatcher, bounds);
        MatrixMultiplier multiplier = new MatrixMultiplier(matcher, errorLog);
        BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(errorLog);
        MatrixUpdater updater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
        ReflectorSolver reflector = new ReflectorSolver(updater, dispatcher, errorLog);
        Builder builder = new Builder(matcher, errorLog);
        GradientCalc gradient = new GradientCalc(matcher, errorLog);
        TriangularSolver2 triangular = new TriangularSolver2(matcher, errorLog);
        ReflectorSolver2 reflector2 = new ReflectorSolver2(buffer, workspace, builder, multiplier, this.layout, dispatcher, columnScaler, gradient, triangular);
        Assembler2 assembler = new Assembler2(matcher, workspace, builder, gradient);
        BandSolver bandSolver = new BandSolver(buffer, reflector, builder, reflector2, assembler, gradient, errorLog, this.bufferPool);
        AuxiliaryRoutines auxiliary = new AuxiliaryRoutines(matcher);
        ColumnSolver columnSolver = new ColumnSolver(multiplier, triangular, matcher);
        QrDecomposer qr = new QrDecomposer(updater, columnScaler, errorLog);
        BandedSolver bandedSolver = new BandedSolver(new OrderingOptions(assembler, columnSolver, qr, errorLog, this.bufferPool), errorLog, this.bufferPool);
        NormCalculator norms = new NormCalculator(sumOfSquares, matcher);
        Applier applier = new Applier(matcher, multiplier, bandMultiplier);
        SignalRotator rotator = new SignalRotator(adapters);
        InterpolationSolver interpolation = new InterpolationSolver(pivotFinder, adapters, workspace, swapper);
        BlockRotationSolver rotationSolver = new BlockRotationSolver(adapters, norms, this.layout, this.columnIndex, dispatcher, applier, rotator, interpolation, bounds);
        PermTable permTable = new PermTable(matcher, rotationSolver, errorLog);
        SchedulePlanner planner = new SchedulePlanner(adapters, workspace, bandSolver, builder, normalizer, this.layout, this.lowerSolver, this.columnIndex, updater, dispatcher, auxiliary, bandedSolver, permTable);
        this.reportWriter = new ReportWriter(adapters, builder, normalizer, this.layout, history, dispatcher, auxiliary, gradient);
        this.factorPlanner = new FactorPlanner(this.bufferPool, this.layout, this.lowerSolver, this.columnIndex, planner, this.reportWriter);
        this.factorContext = new FactorContext(adapters, this.bufferPool, workspace, bandSolver, builder, normalizer, this.layout, this.lowerSolver, this.columnIndex, this.factorPlanner, updater, dispatcher, auxiliary, bandedSolver, permTable);
    }

    /// <summary>
    /// info is cleared on entry. Every return writes work[1]: 1 on the empty and small paths,
    /// otherwise the larger of 3*nsr/2 and the window routine's own need.
    /// </summary>
    public void SolveBandBlocks(
      bool wantT,
      bool wantZ,
      int n,
      int ilo,
      int ihi,
      ref double[] h,
      int hOffset,
      int ldh,
      ref double[] wr,
      int wrOffset,
      ref double[] wi,
      int wiOffset,
      int iloz,
      int ihiz,
      ref double[] z,
      int zOffset,
      int ldz,
      ref double[] work,
      int workOffset,
      int lwork,
      ref int info)
    {
        int ls = 0;
        int ld = 0;
        int inf = 0;
        int lwkopt;
        int zdumOffset = 0;
        double aa = 0.0;
        double bb = 0.0;
        double cc = 0.0;
        double dd = 0.0;
        double cs = 0.0;
        double sn = 0.0;
        // Two-character job code whose first character is chosen by wantT and whose second is
        // chosen by wantZ; it is passed along to every ResolveParameter call.
        string jbcmpz = new string(' ', 2);
        // Element h(i,j), with 1-based i and j, lives at h[i + j*ldh + hBase], so h(1,1) is
        // h[hOffset] and each further column adds ldh. The wr, wi and work bases do the same for
        // 1-based vectors, so work[1 + workBase] is work[workOffset].
        int hBase = -1 - ldh + hOffset;
        int wrBase = -1 + wrOffset;
        int wiBase = -1 + wiOffset;
        int workBase = -1 + workOffset;
        info = 0;
        if (n == 0)
        {
            work[1 + workBase] = 1.0;
            return;
        }
        if (wantT)
            MathUtil.SetMid(ref jbcmpz, 1, 1, StringResources.GetString(923160720));
        else
            MathUtil.SetMid(ref jbcmpz, 1, 1, StringResources.GetString(923160749));
        if (wantZ)
            MathUtil.SetMid(ref jbcmpz, 2, 2, StringResources.GetString(923160813));
        else
            MathUtil.SetMid(ref jbcmpz, 2, 2, StringResources.GetString(923160896));
        // Orders of 11 or less skip the windowed loop; with lwork = -1 nothing is computed and
        // work[1] ends up as 1.
        if (n <= 11)
        {
            lwkopt = 1;
            if (lwork != -1)
                this.lowerSolver.ComputeSchurForm(wantT, wantZ, n, ilo, ihi, ref h, hOffset, ldh, ref wr, wrOffset, ref wi, wiOffset, iloz, ihiz, ref z, zOffset, ldz, ref info);
        }
        else
        {
            info = 0;
            // Code 13 gives the requested window size, which is raised to at least 2 and then
            // capped by the active size and (n-1)/3. For example, n = 100, ilo = 1, ihi = 100 and
            // a request of 40 give min(100, 33, 40) = 33.
            int nwr = this.bufferPool.ResolveParameter(13, StringResources.GetString(923159452), jbcmpz, n, ilo, ihi, lwork);
            nwr = Math.Max(2, nwr);
            nwr = Math.Min(ihi - ilo + 1, Math.Min((n - 1) / 3, nwr));
            int nw = nwr;
            // Code 15 gives the requested shift count, which is capped by (n+6)/9 and ihi-ilo and
            // then made even and at least 2. For example, n = 100 and a request of 14 give min(14,
            // 11, 99) = 11, and then 10.
            int nsr = this.bufferPool.ResolveParameter(15, StringResources.GetString(923159452), jbcmpz, n, ilo, ihi, lwork);
            nsr = Math.Min(nsr, Math.Min((n + 6) / 9, ihi - ilo));
            nsr = Math.Max(2, nsr - MathUtil.Modulo(nsr, 2));
            // Workspace query: the window routine is called with lwork = -1 and a window of nwr+1,
            // and it leaves its requirement in work[1].
            this.factorContext.DeflateWindow(wantT, wantZ, n, ilo, ihi, nwr + 1, ref h, hOffset, ldh, iloz, ihiz, ref z, zOffset, ldz, ref ls, ref ld, ref wr, wrOffset, ref wi, wiOffset, ref h, hOffset, ldh, n, ref h, hOffset, ldh, n, ref h, hOffset, ldh, ref work, workOffset, -1);
            lwkopt = Math.Max(3 * nsr / 2, Convert.ToInt32(Math.Truncate(work[1 + workBase])));
            if (lwork == -1)
            {
                work[1 + workBase] = Convert.ToDouble(lwkopt);
                return;
            }
            // nmin (code 12) is kept at 11 or more, nibble (code 14) at 0 or more, and kacc22
            // (code 16) is clamped to 0..2 before it is handed to ApplySweep.
            int nmin = this.bufferPool.ResolveParameter(12, StringResources.GetString(923159452), jbcmpz, n, ilo, ihi, lwork);
            nmin = Math.Max(11, nmin);
            int nibble = this.bufferPool.ResolveParameter(14, StringResources.GetString(923159452), jbcmpz, n, ilo, ihi, lwork);
            nibble = Math.Max(0, nibble);
            int kacc22 = this.bufferPool.ResolveParameter(16, StringResources.GetString(923159452), jbcmpz, n, ilo, ihi, lwork);
            kacc22 = Math.Max(0, kacc22);
            kacc22 = Math.Min(2, kacc22);
            // Besides the n-based caps, nwmax is at most lwork/2 and nsmax at most 2*lwork/3, and
            // nsmax is rounded down to an even number.
            int nwmax = Math.Min((n - 1) / 3, lwork / 2);
            int nsmax = Math.Min((n + 6) / 9, 2 * lwork / 3);
            nsmax -= MathUtil.Modulo(nsmax, 2);
            int ndfl = 1;
            // The limit is 30 times the active size, with a floor of 10 on that size; for example,
            // ihi-ilo+1 = 100 allows 3000 iterations. ndfl counts the iterations since the last
            // deflation, and nwinc says whether the window may still grow.
            int itmax = Math.Max(30, 12) * Math.Max(10, ihi - ilo + 1);
            int kbot = ihi;
            bool nwinc = false;
            bool converged = false;
            for (int iteration = 1; iteration <= itmax; ++iteration)
            {
                // kbot is the bottom row of the part still unreduced; once it rises above ilo, the
                // loop ends as converged.
                if (kbot < ilo)
                {
                    converged = true;
                    break;
                }
                int k;
                // Scans upward for a zero subdiagonal h(k,k-1). ktop is that k, or ilo if there is
                // none, so ktop..kbot is an unreduced block of nh rows.
                for (k = kbot; k >= ilo + 1; --k)
                {
                    if (h[k + (k - 1) * ldh + hBase] == 0.0)
                        break;
                }
                int ktop = k;
                int nh = kbot - ktop + 1;
                // Soon after a deflation, or when the block is smaller than the last window, a
                // default size is chosen, and a block no larger than min(nmin, nwmax) is taken
                // whole.
                if (ndfl < 5 || nh < nw)
                {
                    nwinc = true;
                    if (nh <= Math.Min(nmin, nwmax))
                    {
                        nw = nh;
                    }
                    else
                    {
                        // Otherwise the size starts from nwr, and a window covering all but one
                        // row takes the whole block. If not, the window grows by one when the
                        // subdiagonal at its top edge is larger in magnitude than the one above,
                        // so the edge sits on the smaller of the two.
                        nw = Math.Min(nwr, Math.Min(nh, nwmax));
                        if (nw < nwmax)
                        {
                            if (nw >= nh - 1)
                            {
                                nw = nh;
                            }
                            else
                            {
                                int kwtop = kbot - nw + 1;
                                if (Math.Abs(h[kwtop + (kwtop - 1) * ldh + hBase]) > Math.Abs(h[kwtop - 1 + (kwtop - 2) * ldh + hBase]))
                                    ++nw;
                            }
                        }
                    }
                }
                else if (nwinc && nw < Math.Min(nwmax, nh))
                {
                    nw = Math.Min(nwmax, Math.Min(nh, 2 * nw));
                }
                else
                {
                    // Growth stops here, and a window equal to a whole block of more than 2 rows
                    // is cut by one row.
                    nwinc = false;
                    if (nw == nh && nh > 2)
                        nw = nh - 1;
                }
                // The part of h below the subdiagonal serves as scratch for the window routine, in
                // three blocks starting at (kv,1), at (kv,kt) with nho columns, and at (kwv,1)
                // with nve rows. For example, n = 100 and nw = 20 give kv = 81, kt = 21, nho = 59,
                // kwv = 22 and nve = 59.
                int kv = n - nw + 1;
                int kt = nw + 1;
                int nho = n - nw - 1 - kt + 1;
                int kwv = nw + 2;
                int nve = n - nw - kwv + 1;
                this.factorContext.DeflateWindow(wantT, wantZ, n, ktop, kbot, nw, ref h, hOffset, ldh, iloz, ihiz, ref z, zOffset, ldz, ref ls, ref ld, ref wr, wrOffset, ref wi, wiOffset, ref h, kv + ldh + hBase, ldh, nho, ref h, kv + kt * ldh + hBase, ldh, nve, ref h, kwv + ldh + hBase, ldh, ref work, workOffset, lwork);
                // ld is the number of rows deflated at the bottom, so kbot moves up by ld. ls
                // counts the window values left as shift candidates, which start at ks in wr and
                // wi.
                kbot -= ld;
                int ks = kbot - ls + 1;
                // A sweep follows when nothing deflated, or when the deflated share is at most
                // nibble percent of the window and the remaining block is larger than min(nmin,
                // nwmax). For example, nw = 20 and nibble = 14 allow ld up to 2, since 100*2 <=
                // 280.
                if (ld == 0 || (100 * ld <= nw * nibble && kbot - ktop + 1 > Math.Min(nmin, nwmax)))
                {
                    // The shift count is capped by nsmax, nsr and the block size minus one (at
                    // least 2), and then made even.
                    int ns = Math.Min(nsmax, Math.Min(nsr, Math.Max(2, kbot - ktop)));
                    ns -= MathUtil.Modulo(ns, 2);
                    // On every sixth iteration without deflation, shifts are built from the
                    // subdiagonal magnitudes: ss is the sum of two of them, and Standardize gets
                    // aa = 0.75*ss + h(row,row), bb = ss, cc = -0.4375*ss and dd = aa. It writes
                    // one pair of values into wr and wi at row-1 and row.
                    if (MathUtil.Modulo(ndfl, 6) == 0)
                    {
                        ks = kbot - ns + 1;
                        for (int row = kbot; row >= Math.Max(ks + 1, ktop + 2); row -= 2)
                        {
                            double ss = Math.Abs(h[row + (row - 1) * ldh + hBase]) + Math.Abs(h[row - 1 + (row - 2) * ldh + hBase]);
                            aa = 0.75 * ss + h[row + row * ldh + hBase];
                            bb = ss;
                            cc = -0.4375 * ss;
                            dd = aa;
                            this.columnIndex.Standardize(ref aa, ref bb, ref cc, ref dd, ref wr[row - 1 + wrBase], ref wi[row - 1 + wiBase], ref wr[row + wrBase], ref wi[row + wiBase], ref cs, ref sn);
                        }
                        // When the pairs reach ktop, both top entries take the real value h(ks+1,
                        // ks+1).
                        if (ks == ktop)
                        {
                            wr[ks + 1 + wrBase] = h[ks + 1 + (ks + 1) * ldh + hBase];
                            wi[ks + 1 + wiBase] = 0.0;
                            wr[ks + wrBase] = wr[ks + 1 + wrBase];
                            wi[ks + wiBase] = wi[ks + 1 + wiBase];
                        }
                    }
                    else
                    {
                        // When the window left at most ns/2 candidates, the trailing ns-by-ns
                        // block is copied to the scratch area at row kt = n-ns+1, column 1, and
                        // its values are computed there. factorPlanner handles blocks above nmin
                        // rows and lowerSolver the rest.
                        if (kbot - ks + 1 <= ns / 2)
                        {
                            ks = kbot - ns + 1;
                            kt = n - ns + 1;
                            this.layout.Copy(StringResources.GetString(923160851), ns, ns, h, ks + ks * ldh + hBase, ldh, ref h, kt + ldh + hBase, ldh);
                            if (ns > nmin)
                                this.factorPlanner.SolveSchur(false, false, ns, 1, ns, ref h, kt + ldh + hBase, ldh, ref wr, ks + wrBase, ref wi, ks + wiBase, 1, 1, ref this.scratch, zdumOffset, 1, ref work, workOffset, lwork, ref inf);
                            else
                                this.lowerSolver.ComputeSchurForm(false, false, ns, 1, ns, ref h, kt + ldh + hBase, ldh, ref wr, ks + wrBase, ref wi, ks + wiBase, 1, 1, ref this.scratch, zdumOffset, 1, ref inf);
                            // A nonzero inf moves ks past that many leading results. If fewer than
                            // two remain, the values of the trailing 2-by-2 block of h are used
                            // instead and ks becomes kbot-1.
                            ks += inf;
                            if (ks >= kbot)
                            {
                                aa = h[kbot - 1 + (kbot - 1) * ldh + hBase];
                                cc = h[kbot + (kbot - 1) * ldh + hBase];
                                bb = h[kbot - 1 + kbot * ldh + hBase];
                                dd = h[kbot + kbot * ldh + hBase];
                                this.columnIndex.Standardize(ref aa, ref bb, ref cc, ref dd, ref wr[kbot - 1 + wrBase], ref wi[kbot - 1 + wiBase], ref wr[kbot + wrBase], ref wi[kbot + wiBase], ref cs, ref sn);
                                ks = kbot - 1;
                            }
                        }
                        // With more candidates than ns, a bubble sort puts them in order of
                        // |wr|+|wi|, largest first, and stops after a pass with no swaps, so the
                        // bottom ns are the smallest.
                        if (kbot - ks + 1 > ns)
                        {
                            bool sorted = false;
                            for (int last = kbot; last >= ks + 1; --last)
                            {
                                if (sorted)
                                    break;
                                sorted = true;
                                for (int index = ks; index <= last - 1; ++index)
                                {
                                    if (Math.Abs(wr[index + wrBase]) + Math.Abs(wi[index + wiBase]) < Math.Abs(wr[index + 1 + wrBase]) + Math.Abs(wi[index + 1 + wiBase]))
                                    {
                                        sorted = false;
                                        double swap = wr[index + wrBase];
                                        wr[index + wrBase] = wr[index + 1 + wrBase];
                                        wr[index + 1 + wrBase] = swap;
                                        swap = wi[index + wiBase];
                                        wi[index + wiBase] = wi[index + 1 + wiBase];
                                        wi[index + 1 + wiBase] = swap;
                                    }
                                }
                            }
                        }
                        // Walking up two at a time, a pair whose imaginary parts are not negatives
                        // of each other is rotated by one place, which moves the bottom value two
                        // places up.
                        for (int index = kbot; index >= ks + 2; index -= 2)
                        {
                            if (wi[index + wiBase] != -wi[index - 1 + wiBase])
                            {
                                double swap = wr[index + wrBase];
                                wr[index + wrBase] = wr[index - 1 + wrBase];
                                wr[index - 1 + wrBase] = wr[index - 2 + wrBase];
                                wr[index - 2 + wrBase] = swap;
                                swap = wi[index + wiBase];
                                wi[index + wiBase] = wi[index - 1 + wiBase];
                                wi[index - 1 + wiBase] = wi[index - 2 + wiBase];
                                wi[index - 2 + wiBase] = swap;
                            }
                        }
                    }
                    // With exactly two real shifts, both become the one nearer to h(kbot,kbot);
                    // for example, h(kbot,kbot) = 5 with values 4.9 and 1 uses 4.9 twice.
                    if (kbot - ks + 1 == 2 && wi[kbot + wiBase] == 0.0)
                    {
                        if (Math.Abs(wr[kbot + wrBase] - h[kbot + kbot * ldh + hBase]) < Math.Abs(wr[kbot - 1 + wrBase] - h[kbot + kbot * ldh + hBase]))
                            wr[kbot - 1 + wrBase] = wr[kbot + wrBase];
                        else
                            wr[kbot + wrBase] = wr[kbot - 1 + wrBase];
                    }
                    // The final shift count is even and no larger than the candidates available,
                    // and ks then points at the first of them.
                    ns = Math.Min(ns, kbot - ks + 1);
                    ns -= MathUtil.Modulo(ns, 2);
                    ks = kbot - ns + 1;
                    // The scratch layout for the sweep, again inside h below the subdiagonal: with
                    // n = 100 and ns = 10, kdu = 27, ku = 74, kwh = 28, kwv = 31, and nho = nve =
                    // 43.
                    int kdu = 3 * ns - 3;
                    int ku = n - kdu + 1;
                    int kwh = kdu + 1;
                    nho = n - kdu + 1 - 4 - (kdu + 1) + 1;
                    kwv = kdu + 4;
                    nve = n - kdu - kwv + 1;
                    this.reportWriter.ApplySweep(wantT, wantZ, kacc22, n, ktop, kbot, ns, ref wr, ks + wrBase, ref wi, ks + wiBase, ref h, hOffset, ldh, iloz, ihiz, ref z, zOffset, ldz, ref work, workOffset, 3, ref h, ku + ldh + hBase, ldh, nve, ref h, kwv + ldh + hBase, ldh, nho, ref h, ku + kwh * ldh + hBase, ldh);
                }
                // ndfl restarts at 1 after any deflation, so exceptional shifts and window
                // doubling only begin after runs without progress.
                if (ld > 0)
                    ndfl = 1;
                else
                    ++ndfl;
            }
            // info holds the bottom row of the part still unreduced when the iteration limit ran
            // out.
            if (!converged)
                info = kbot;
        }
        work[1 + workBase] = Convert.ToDouble(lwkopt);
    }
}
