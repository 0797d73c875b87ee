using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using devDept.Geometry;
internal sealed class SchedulePlanner
{
    private AdapterFactory adapterFactory;
    private WorkspaceBuffer workspace;
    private BandSolver bandSolver;
    private Builder builder;
    private ScaleNormalizer scaleNormalizer;
    private LayoutConverter layoutConverter;
    private BandLowerSolver lowerSolver;
    private ColumnIndex columnIndex;
    private MatrixUpdater matrixUpdater;
    private Dispatcher2 dispatcher;
    private AuxiliaryRoutines auxiliary;
    private BandedSolver bandedSolver;
    private PermTable permTable;
    public SchedulePlanner(AdapterFactory a, WorkspaceBuffer b, BandSolver c, Builder d, ScaleNormalizer e, LayoutConverter f, BandLowerSolver g, ColumnIndex h, MatrixUpdater i, Dispatcher2 j, AuxiliaryRoutines k, BandedSolver l, PermTable m)
    {
        adapterFactory = a;
        workspace = b;
        bandSolver = c;
        builder = d;
        scaleNormalizer = e;
        layoutConverter = f;
        lowerSolver = g;
        columnIndex = h;
        matrixUpdater = i;
        dispatcher = j;
        auxiliary = k;
        bandedSolver = l;
        permTable = m;
    }
    /// <summary>
    /// Builds the whole solver graph, creating each object after its dependencies. A single
    /// matcher, log, workspace and pool are shared by every part that takes them.
    /// </summary>
    public SchedulePlanner()
    {
        StringMatcher __l_matcher = new StringMatcher();
        Context __l_context = new Context();
        ErrorLog __l_log;
        AdapterFactory __l_factory;
        WorkspaceBuffer __l_buffer = new WorkspaceBuffer();
        Dispatcher2 __l_dispatcher;
        MatrixMultiplier __l_multiplier;
        Builder __l_builder;
        MatrixColumnScaler __l_scaler;
        MatrixUpdater __l_updater;
        LayoutConverter __l_converter;
        GradientCalc __l_gradient;
        BufferPool2 __l_pool;
        ColumnIndex __l_columns;
        Buffer3 __l_buffer3 = new Buffer3();
        __l_log = new ErrorLog();
        MagnitudeCalculator __l_magnitude = new MagnitudeCalculator();
        ScaleNormalizer __l_normalizer;
        BoundsChecker __l_bounds;
        BandMatrixMultiplier __l_bandMultiplier;
        TriangularSolver2 __l_triangular;
        Assembler2 __l_assembler;
        VectorMath4 __l_vectorMath = new VectorMath4();
        __l_scaler = new MatrixColumnScaler();
        ArrayPool __l_arrayPool = new ArrayPool();
        TimerSource __l_timer = new TimerSource();
        __l_normalizer = new ScaleNormalizer();
        __l_bounds = new BoundsChecker();
        SumOfSquaresHelper __l_sumOfSquares = new SumOfSquaresHelper();
        PivotFinder __l_pivot = new PivotFinder();
        VectorSwapper __l_swapper = new VectorSwapper();
        MachineParameters __l_machine = new MachineParameters(__l_context);
        ArrayReader __l_reader = new ArrayReader(__l_context);
        LevelEstimator __l_level = new LevelEstimator(__l_context);
        Pipeline __l_pipeline = new Pipeline(__l_context, __l_machine, __l_reader, __l_level);
        __l_factory = new AdapterFactory(__l_matcher, __l_pipeline);
        __l_multiplier = new MatrixMultiplier(__l_matcher, __l_log);
        __l_bandMultiplier = new BandMatrixMultiplier(__l_log);
        __l_updater = new MatrixUpdater(__l_multiplier, __l_bandMultiplier, __l_matcher);
        __l_dispatcher = new Dispatcher2(__l_factory, __l_magnitude, __l_vectorMath, __l_scaler);
        ReflectorSolver __l_reflector = new ReflectorSolver(__l_updater, __l_dispatcher, __l_log);
        __l_builder = new Builder(__l_matcher, __l_log);
        __l_converter = new LayoutConverter(__l_matcher);
        __l_gradient = new GradientCalc(__l_matcher, __l_log);
        __l_triangular = new TriangularSolver2(__l_matcher, __l_log);
        ReflectorSolver2 __l_reflector2 = new ReflectorSolver2(__l_buffer3, __l_buffer, __l_builder, __l_multiplier, __l_converter, __l_dispatcher, __l_scaler, __l_gradient, __l_triangular);
        __l_assembler = new Assembler2(__l_matcher, __l_buffer, __l_builder, __l_gradient);
        __l_pool = new BufferPool2(__l_arrayPool, __l_timer);
        BandSolver __l_bandSolver = new BandSolver(__l_buffer3, __l_reflector, __l_builder, __l_reflector2, __l_assembler, __l_gradient, __l_log, __l_pool);
        __l_columns = new ColumnIndex(__l_factory, __l_magnitude);
        BandLowerSolver __l_lower = new BandLowerSolver(__l_factory, __l_buffer, __l_normalizer, __l_columns, __l_dispatcher, __l_bounds);
        AuxiliaryRoutines __l_auxiliary = new AuxiliaryRoutines(__l_matcher);
        ColumnSolver __l_columnSolver = new ColumnSolver(__l_multiplier, __l_triangular, __l_matcher);
        QrDecomposer __l_qr = new QrDecomposer(__l_updater, __l_scaler, __l_log);
        BandedSolver __l_banded = new BandedSolver(new OrderingOptions(__l_assembler, __l_columnSolver, __l_qr, __l_log, __l_pool), __l_log, __l_pool);
        NormCalculator __l_norm = new NormCalculator(__l_sumOfSquares, __l_matcher);
        Applier __l_applier = new Applier(__l_matcher, __l_multiplier, __l_bandMultiplier);
        SignalRotator __l_rotator = new SignalRotator(__l_factory);
        InterpolationSolver __l_interpolation = new InterpolationSolver(__l_pivot, __l_factory, __l_buffer, __l_swapper);
        BlockRotationSolver __l_blockRotation = new BlockRotationSolver(__l_factory, __l_norm, __l_converter, __l_columns, __l_dispatcher, __l_applier, __l_rotator, __l_interpolation, __l_bounds);
        PermTable __l_perm = new PermTable(__l_matcher, __l_blockRotation, __l_log);
        adapterFactory = __l_factory;
        workspace = __l_buffer;
        bandSolver = __l_bandSolver;
        builder = __l_builder;
        scaleNormalizer = __l_normalizer;
        layoutConverter = __l_converter;
        lowerSolver = __l_lower;
        columnIndex = __l_columns;
        matrixUpdater = __l_updater;
        dispatcher = __l_dispatcher;
        auxiliary = __l_auxiliary;
        bandedSolver = __l_banded;
        permTable = __l_perm;
    }

    /// <summary>
    /// Deflation check on the trailing window of rows kTop..kBot. The bottom jw by jw block is
    /// reduced to Schur form in T, with its transform in V. Blocks whose coupling (spike times the
    /// first row of V) is negligible are counted in nd, the rest in ns, and all eigenvalues go to
    /// sr and si. lWork == -1 only reports the optimal workspace size in work[1].
    /// </summary>
    public void ReorderSchurBlocks(bool wantT, bool wantZ, int n, int kTop, int kBot, int nw, ref double[] h, int hOffset, int ldh, int iLoZ, int iHiZ, ref double[] z, int zOffset, int ldz, ref int ns, ref int nd, ref double[] sr, int srOffset, ref double[] si, int siOffset, ref double[] v, int vOffset, int ldv, int nh, ref double[] t, int tOffset, int ldt, int nv, ref double[] wv, int wvOffset, int ldwv, ref double[] work, int workOffset, int lWork)
    {
        int i, k, jw, kwTop, kRow, kCol, kLength, kEnd, lTop, iFirst, iLast, optimalWork;
        double spike, foo, evi, evk, safeMin, safeMax, smallNum, ulp, beta;
        bool sorted, bulge;
        double aa = 0d;
        double bb = 0d;
        double cc = 0d;
        double dd = 0d;
        double cosine = 0d;
        double sine = 0d;
        double tau = 0d;
        int info = 0;
        int infqr = 0;

        // Offsets that turn one-based (row, column) pairs into array indices
        int hOff = -1 - ldh + hOffset;
        int zOff = -1 - ldz + zOffset;
        int srOff = -1 + srOffset;
        int siOff = -1 + siOffset;
        int vOff = -1 - ldv + vOffset;
        int tOff = -1 - ldt + tOffset;
        int workOff = -1 + workOffset;

        // Workspace query
        jw = Math.Min(nw, kBot - kTop + 1);
        if (jw <= 2)
        {
            optimalWork = 1;
        }
        else
        {
            // Both calls get lWork = -1, and each reported need is read back from work[1].
            bandSolver.SolveBanded(jw, 1, jw - 1, ref t, tOffset, ldt, ref work, workOffset, ref work, workOffset, -1, ref info);
            int hessenbergWork = Convert.ToInt32(Math.Truncate(work[1 + workOff]));
            bandedSolver.FactorizeBlock(jw, 1, jw - 1, ref t, tOffset, ldt, work, workOffset, ref work, workOffset, -1, ref info);
            int reflectorWork = Convert.ToInt32(Math.Truncate(work[1 + workOff]));
            // Later steps keep a reflector vector in the first jw entries of work and pass only
            // lWork - jw on, hence jw plus the larger need.
            optimalWork = jw + Math.Max(hessenbergWork, reflectorWork);
        }
        // A size query returns before ns, nd, H or Z are touched.
        if (lWork == -1)
        {
            work[1 + workOff] = Convert.ToDouble(optimalWork);
            return;
        }

        ns = 0;
        nd = 0;
        if (kTop > kBot)
        {
            return;
        }
        if (nw < 1)
        {
            return;
        }

        safeMin = adapterFactory.GetParameter(StringResources.GetString(923159601));
        safeMax = 1d / safeMin;
        scaleNormalizer.Normalize(ref safeMin, ref safeMax);
        ulp = adapterFactory.GetParameter(StringResources.GetString(923159582));
        // Floor of the deflation test: safeMin scaled by n / ulp.
        smallNum = safeMin * (Convert.ToDouble(n) / ulp);

        jw = Math.Min(nw, kBot - kTop + 1);
        // The window is the bottom jw rows. For example, kTop = 1, kBot = 10 and nw = 4 give jw =
        // 4 and kwTop = 7.
        kwTop = kBot - jw + 1;
        // The spike is the subdiagonal entry coupling the window to the rows above it. With no
        // such row inside kTop, it is zero.
        if (kwTop == kTop)
        {
            spike = 0d;
        }
        else
        {
            spike = h[kwTop + (kwTop - 1) * ldh + hOff];
        }

        // A 1x1 window deflates on its own
        if (kBot == kwTop)
        {
            sr[kwTop + srOff] = h[kwTop + kwTop * ldh + hOff];
            si[kwTop + siOff] = 0d;
            ns = 1;
            nd = 0;
            // Deflates when the spike is at most max(smallNum, ulp * |diagonal|). The subdiagonal
            // is cleared only if it lies inside the active block.
            if (Math.Abs(spike) <= Math.Max(smallNum, ulp * Math.Abs(h[kwTop + kwTop * ldh + hOff])))
            {
                ns = 0;
                nd = 1;
                if (kwTop > kTop)
                {
                    h[kwTop + (kwTop - 1) * ldh + hOff] = 0d;
                }
            }
            return;
        }

        // Copy the window into T and reduce it to Schur form
        layoutConverter.Copy(StringResources.GetString(923160912), jw, jw, h, kwTop + kwTop * ldh + hOff, ldh, ref t, tOffset, ldt);
        // Copies the jw - 1 subdiagonal entries with stride ldh + 1, walking down the diagonal.
        workspace.CopyVector(jw - 1, h, kwTop + 1 + kwTop * ldh + hOff, ldh + 1, ref t, 2 + ldt + tOff, ldt + 1);
        auxiliary.FillBand(StringResources.GetString(923160851), jw, jw, 0d, 1d, ref v, vOffset, ldv);
        // Rows 1..infqr are skipped by the deflation, sorting and storing loops below and are
        // subtracted from ns at the end.
        lowerSolver.ComputeSchurForm(true, true, jw, 1, jw, ref t, tOffset, ldt, ref sr, kwTop + srOff, ref si, kwTop + siOff, 1, jw, ref v, vOffset, ldv, ref infqr);

        // Clears entries below the first subdiagonal. The loops below read only the first
        // subdiagonal to tell 1x1 blocks from 2x2 blocks.
        for (int j = 1; j <= jw - 3; j++)
        {
            t[j + 2 + j * ldt + tOff] = 0d;
            t[j + 3 + j * ldt + tOff] = 0d;
        }
        if (jw > 2)
        {
            t[jw + (jw - 2) * ldt + tOff] = 0d;
        }

        // Deflation detection
        ns = jw;
        iLast = infqr + 1;
        // Works from the bottom. A negligible block shrinks ns; any other is handed to Exchange
        // with iFirst = ns and iLast, and iLast moves past it. The loop ends once every block has
        // been deflated or moved.
        while (iLast <= ns)
        {
            if (ns == 1)
            {
                bulge = false;
            }
            else
            {
                bulge = t[ns + (ns - 1) * ldt + tOff] != 0d;
            }
            if (!bulge)
            {
                foo = Math.Abs(t[ns + ns * ldt + tOff]);
                // A zero diagonal falls back to |spike| so that the tolerance does not shrink to
                // smallNum alone.
                if (foo == 0d)
                {
                    foo = Math.Abs(spike);
                }
                if (Math.Abs(spike * v[1 + ns * ldv + vOff]) <= Math.Max(smallNum, ulp * foo))
                {
                    ns = ns - 1;
                }
                else
                {
                    iFirst = ns;
                    permTable.Exchange(StringResources.GetString(923160813), jw, ref t, tOffset, ldt, ref v, vOffset, ldv, ref iFirst, ref iLast, ref work, workOffset, ref info);
                    iLast++;
                }
            }
            else
            {
                // Magnitude estimate for a 2x2 block. The square roots are taken separately so
                // that the product of the off-diagonal entries cannot overflow or underflow.
                foo = Math.Abs(t[ns + ns * ldt + tOff]) + Math.Sqrt(Math.Abs(t[ns + (ns - 1) * ldt + tOff])) * Math.Sqrt(Math.Abs(t[ns - 1 + ns * ldt + tOff]));
                if (foo == 0d)
                {
                    foo = Math.Abs(spike);
                }
                if (Math.Max(Math.Abs(spike * v[1 + ns * ldv + vOff]), Math.Abs(spike * v[1 + (ns - 1) * ldv + vOff])) <= Math.Max(smallNum, ulp * foo))
                {
                    ns = ns - 2;
                }
                else
                {
                    iFirst = ns;
                    permTable.Exchange(StringResources.GetString(923160813), jw, ref t, tOffset, ldt, ref v, vOffset, ldv, ref iFirst, ref iLast, ref work, workOffset, ref info);
                    iLast += 2;
                }
            }
        }
        // With everything deflated, the window no longer couples to the rows above.
        if (ns == 0)
        {
            spike = 0d;
        }

        // Sort the diagonal blocks of T by decreasing magnitude
        if (ns < jw)
        {
            // Bubble sort over blocks infqr+1..ns, largest estimate first. Each pass stops one
            // block earlier, because the last block reached is already in place.
            sorted = false;
            i = ns + 1;
            while (!sorted)
            {
                sorted = true;
                kEnd = i - 1;
                i = infqr + 1;
                if (i == ns)
                {
                    k = i + 1;
                }
                else if (t[i + 1 + i * ldt + tOff] == 0d)
                {
                    k = i + 1;
                }
                else
                {
                    k = i + 2;
                }
                while (k <= kEnd)
                {
                    if (k == i + 1)
                    {
                        evi = Math.Abs(t[i + i * ldt + tOff]);
                    }
                    else
                    {
                        evi = Math.Abs(t[i + i * ldt + tOff]) + Math.Sqrt(Math.Abs(t[i + 1 + i * ldt + tOff])) * Math.Sqrt(Math.Abs(t[i + (i + 1) * ldt + tOff]));
                    }
                    if (k == kEnd)
                    {
                        evk = Math.Abs(t[k + k * ldt + tOff]);
                    }
                    else if (t[k + 1 + k * ldt + tOff] == 0d)
                    {
                        evk = Math.Abs(t[k + k * ldt + tOff]);
                    }
                    else
                    {
                        evk = Math.Abs(t[k + k * ldt + tOff]) + Math.Sqrt(Math.Abs(t[k + 1 + k * ldt + tOff])) * Math.Sqrt(Math.Abs(t[k + (k + 1) * ldt + tOff]));
                    }
                    if (evi >= evk)
                    {
                        i = k;
                    }
                    else
                    {
                        sorted = false;
                        iFirst = i;
                        iLast = k;
                        permTable.Exchange(StringResources.GetString(923160813), jw, ref t, tOffset, ldt, ref v, vOffset, ldv, ref iFirst, ref iLast, ref work, workOffset, ref info);
                        // A failed exchange leaves the blocks where they are, so the scan steps on
                        // to k.
                        if (info == 0)
                        {
                            i = iLast;
                        }
                        else
                        {
                            i = k;
                        }
                    }
                    if (i == kEnd)
                    {
                        k = i + 1;
                    }
                    else if (t[i + 1 + i * ldt + tOff] == 0d)
                    {
                        k = i + 1;
                    }
                    else
                    {
                        k = i + 2;
                    }
                }
            }
        }

        // Store the eigenvalues
        i = jw;
        while (i >= infqr + 1)
        {
            if (i == infqr + 1)
            {
                sr[kwTop + i - 1 + srOff] = t[i + i * ldt + tOff];
                si[kwTop + i - 1 + siOff] = 0d;
                i--;
            }
            else if (t[i + (i - 1) * ldt + tOff] == 0d)
            {
                sr[kwTop + i - 1 + srOff] = t[i + i * ldt + tOff];
                si[kwTop + i - 1 + siOff] = 0d;
                i--;
            }
            else
            {
                aa = t[i - 1 + (i - 1) * ldt + tOff];
                cc = t[i + (i - 1) * ldt + tOff];
                bb = t[i - 1 + i * ldt + tOff];
                dd = t[i + i * ldt + tOff];
                columnIndex.Standardize(ref aa, ref bb, ref cc, ref dd, ref sr[kwTop + i - 2 + srOff], ref si[kwTop + i - 2 + siOff], ref sr[kwTop + i - 1 + srOff], ref si[kwTop + i - 1 + siOff], ref cosine, ref sine);
                i -= 2;
            }
        }

        // With nothing deflated and a nonzero spike, H and Z stay unchanged and only the
        // eigenvalue estimates are kept.
        if (ns < jw || spike == 0d)
        {
            if (ns > 1 && spike != 0d)
            {
                // Reflect the spike back into lower triangular form
                workspace.CopyVector(ns, v, vOffset, ldv, ref work, workOffset, 1);
                beta = work[1 + workOff];
                dispatcher.GenerateReflector(ns, ref beta, ref work, 2 + workOff, 1, ref tau);
                work[1 + workOff] = 1d;
                auxiliary.FillBand(StringResources.GetString(923160904), jw - 2, jw - 2, 0d, 0d, ref t, 3 + ldt + tOff, ldt);
                matrixUpdater.ApplyUpdate(StringResources.GetString(923160904), ns, jw, work, workOffset, 1, tau, ref t, tOffset, ldt, ref work, jw + 1 + workOff);
                matrixUpdater.ApplyUpdate(StringResources.GetString(923160765), ns, ns, work, workOffset, 1, tau, ref t, tOffset, ldt, ref work, jw + 1 + workOff);
                matrixUpdater.ApplyUpdate(StringResources.GetString(923160765), jw, ns, work, workOffset, 1, tau, ref v, vOffset, ldv, ref work, jw + 1 + workOff);
                // The reflector occupies the first jw entries of work, so only the rest is passed
                // as workspace.
                bandSolver.SolveBanded(jw, 1, ns, ref t, tOffset, ldt, ref work, workOffset, ref work, jw + 1 + workOff, lWork - jw, ref info);
            }

            // Copy the window back into H
            if (kwTop > 1)
            {
                // The new coupling entry is spike times V(1, 1), which is zero when everything
                // deflated.
                h[kwTop + (kwTop - 1) * ldh + hOff] = spike * v[1 + ldv + vOff];
            }
            layoutConverter.Copy(StringResources.GetString(923160912), jw, jw, t, tOffset, ldt, ref h, kwTop + kwTop * ldh + hOff, ldh);
            workspace.CopyVector(jw - 1, t, 2 + ldt + tOff, ldt + 1, ref h, kwTop + 1 + kwTop * ldh + hOff, ldh + 1);

            if (ns > 1 && spike != 0d)
            {
                // Accumulates the Hessenberg step into the first ns columns of V through WV.
                bandedSolver.FactorizeBlock(jw, 1, ns, ref t, tOffset, ldt, work, workOffset, ref work, jw + 1 + workOff, lWork - jw, ref info);
                builder.MultiplyMatrices(StringResources.GetString(923160896), StringResources.GetString(923160896), jw, ns, ns, 1d, v, vOffset, ldv, t, tOffset, ldt, 0d, ref wv, wvOffset, ldwv);
                layoutConverter.Copy(StringResources.GetString(923160851), jw, ns, wv, wvOffset, ldwv, ref v, vOffset, ldv);
            }

            // Update the rows above the window
            if (wantT)
            {
                lTop = 1;
            }
            else
            {
                lTop = kTop;
            }
            kRow = lTop;
            // Rows above the window are updated in chunks of nv, looping in the direction of nv's
            // sign. For example, lTop = 1, kwTop = 7 and nv = 4 update rows 1..4, then rows 5..6.
            while (nv >= 0 ? kRow <= kwTop - 1 : kRow >= kwTop - 1)
            {
                kLength = Math.Min(nv, kwTop - kRow);
                builder.MultiplyMatrices(StringResources.GetString(923160896), StringResources.GetString(923160896), kLength, jw, jw, 1d, h, kRow + kwTop * ldh + hOff, ldh, v, vOffset, ldv, 0d, ref wv, wvOffset, ldwv);
                layoutConverter.Copy(StringResources.GetString(923160851), kLength, jw, wv, wvOffset, ldwv, ref h, kRow + kwTop * ldh + hOff, ldh);
                kRow += nv;
            }

            // Update the columns right of the window
            if (wantT)
            {
                kCol = kBot + 1;
                while (nh >= 0 ? kCol <= n : kCol >= n)
                {
                    kLength = Math.Min(nh, n - kCol + 1);
                    // T is no longer needed, so it serves as scratch for each chunk of nh columns.
                    builder.MultiplyMatrices(StringResources.GetString(923160612), StringResources.GetString(923160896), jw, kLength, jw, 1d, v, vOffset, ldv, h, kwTop + kCol * ldh + hOff, ldh, 0d, ref t, tOffset, ldt);
                    layoutConverter.Copy(StringResources.GetString(923160851), jw, kLength, t, tOffset, ldt, ref h, kwTop + kCol * ldh + hOff, ldh);
                    kCol += nh;
                }
            }

            // Update the transformation matrix
            if (wantZ)
            {
                kRow = iLoZ;
                while (nv >= 0 ? kRow <= iHiZ : kRow >= iHiZ)
                {
                    kLength = Math.Min(nv, iHiZ - kRow + 1);
                    builder.MultiplyMatrices(StringResources.GetString(923160896), StringResources.GetString(923160896), kLength, jw, jw, 1d, z, kRow + kwTop * ldz + zOff, ldz, v, vOffset, ldv, 0d, ref wv, wvOffset, ldwv);
                    layoutConverter.Copy(StringResources.GetString(923160851), kLength, jw, wv, wvOffset, ldwv, ref z, kRow + kwTop * ldz + zOff, ldz);
                    kRow += nv;
                }
            }
        }

        // nd counts deflated rows. ns leaves out the infqr rows that the Schur step did not
        // reduce.
        nd = jw - ns;
        ns = ns - infqr;
        // work[1] reports the optimal size on a normal return as well.
        work[1 + workOff] = Convert.ToDouble(optimalWork);
    }
}
