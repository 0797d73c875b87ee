/*
 * Fills the wr/wi value pairs for the n×n matrix in h, optionally updating h and z. It validates
 * the arguments, handles rows outside ilo..ihi directly, and hands the ilo..ihi block to one of
 * two injected solvers. The tuning object sets the size threshold between smallSolver and
 * largeSolver. When smallSolver stops early, largeSolver finishes from its stopping row, using a
 * padded 49×49 scratch copy if n is below 49. All arrays are read 1-based and column-major through
 * offset shifts, and info is 0, a negative argument position, or a solver's result.
 */
using System;

internal sealed class BandMatrixSolver
{
	/// <summary>
	/// Takes the seven collaborators ready-made, so callers can share them or pass other instances.
	/// </summary>
	public BandMatrixSolver(aut tuning, FirstLetterComparer comparer, chx matrixCopier, bsz smallSolver, bnh largeSolver, TriangularFiller filler, ErrorSink errorSink)
	{
		this.tuning = tuning;
		this.comparer = comparer;
		this.matrixCopier = matrixCopier;
		this.smallSolver = smallSolver;
		this.largeSolver = largeSolver;
		this.filler = filler;
		this.errorSink = errorSink;
	}

	/// <summary>
	/// Builds the whole collaborator graph by hand. The single comparer, errorSink, scratch and
	/// meshBuffer instances are each handed to many objects, so those objects share them. Only
	/// seven objects end up in fields.
	/// </summary>
	public BandMatrixSolver()
	{
		FloatingPointProbe probe = new FloatingPointProbe();
		cel cel = new cel();
		FirstLetterComparer comparer = new FirstLetterComparer();
		SettingsStore settings = new SettingsStore();
		WorkspaceBuffer scratch = new WorkspaceBuffer();
		MeshBuffer meshBuffer = new MeshBuffer();
		cdg cdg = new cdg();
		rr rr = new rr();
		ArrayScaler scaler = new ArrayScaler();
		air air = new air();
		StridedAxpy axpy = new StridedAxpy();
		ErrorSink errorSink = new ErrorSink();
		ScaledNormCalculator normCalculator = new ScaledNormCalculator();
		FactorizationHelper factorization = new FactorizationHelper();
		bxb bxb = new bxb();
		ajr ajr = new ajr();
		aut aut = new aut(probe, cel);
		chx chx = new chx(comparer);
		EdgeTable edgeTable = new EdgeTable(settings);
		SeriesSolver seriesSolver = new SeriesSolver(settings);
		VertexTable vertexTable = new VertexTable(settings);
		TopologyContext topology = new TopologyContext(settings, edgeTable, seriesSolver, vertexTable);
		Evaluator2 evaluator = new Evaluator2(comparer, topology);
		Rotation2x2Solver rotationSolver = new Rotation2x2Solver(evaluator, cdg);
		avn avn = new avn(evaluator, cdg, rr, scaler);
		bsz bsz = new bsz(evaluator, scratch, meshBuffer, rotationSolver, avn, air);
		MatrixVectorPipeline pipeline = new MatrixVectorPipeline(comparer, errorSink);
		BandUpdater bandUpdater = new BandUpdater(errorSink);
		BeamAssembler beamAssembler = new BeamAssembler(pipeline, bandUpdater, comparer);
		xi xi = new xi(beamAssembler, avn, errorSink);
		MatrixProductKernel multiplier = new MatrixProductKernel(comparer, errorSink);
		TriangularKernel kernel = new TriangularKernel(comparer, errorSink);
		bcf bcf = new bcf(comparer, errorSink);
		aet aet = new aet(axpy, scratch, multiplier, pipeline, chx, avn, scaler, kernel, bcf);
		alr alr = new alr(comparer, scratch, multiplier, kernel);
		aht aht = new aht(axpy, xi, multiplier, aet, alr, kernel, errorSink, aut);
		TriangularFiller filler = new TriangularFiller(comparer);
		avt avt = new avt(pipeline, bcf, comparer);
		ato ato = new ato(beamAssembler, scaler, errorSink);
		bvt bvt = new bvt(new azn(alr, avt, ato, errorSink, aut), errorSink, aut);
		bni bni = new bni(normCalculator, comparer);
		asp asp = new asp(comparer, pipeline, bandUpdater);
		api api = new api(evaluator);
		axv axv = new axv(factorization, evaluator, scratch, bxb);
		bah bah = new bah(evaluator, bni, chx, rotationSolver, avn, asp, api, axv, air);
		ka ka = new ka(comparer, bah, errorSink);
		chw chw = new chw(evaluator, scratch, aht, multiplier, meshBuffer, chx, bsz, rotationSolver, beamAssembler, avn, filler, bvt, ka);
		byu byu = new byu(evaluator, multiplier, meshBuffer, chx, ajr, avn, filler, kernel);
		akh akh = new akh(aut, chx, bsz, rotationSolver, chw, byu);
		bqp bqp = new bqp(evaluator, aut, scratch, aht, multiplier, meshBuffer, chx, bsz, rotationSolver, akh, beamAssembler, avn, filler, bvt, ka);
		bnh bnh = new bnh(aut, chx, bsz, rotationSolver, bqp, akh, byu);
		this.tuning = aut;
		this.comparer = comparer;
		this.matrixCopier = chx;
		this.smallSolver = bsz;
		this.largeSolver = bnh;
		this.filler = filler;
		this.errorSink = errorSink;
	}

	/// <summary>
	/// Each offset locates the first element of its array inside a larger buffer. lwork == -1 asks
	/// only for the workspace size, which is returned in work[workOffset].
	/// </summary>
	public void SolveBanded(string job, string compz, int n, int ilo, int ihi, ref double[] h, int hOffset, int ldh, ref double[] wr, int wrOffset, ref double[] wi, int wiOffset, ref double[] z, int zOffset, int ldz, ref double[] work, int workOffset, int lwork, ref int info)
	{
		bool wantT = false;
		bool initZ = false;
		bool wantZ = false;
		bool isQuery = false;
		// This is -(1 + 49), the shift that makes workMatrix[i + j*49 + hlOffset] element (i, j)
		// of the 49-row scratch matrix, 1-based.
		int hlOffset = -50;
		int hlStart = 0;
		int workLStart = 0;
		int kbot = 0;
		int nmin = 0;
		// With this shift, h[i + j*ldh + hShift] is element (i, j). For example, i = j = 1 with
		// hOffset 0 gives 1 + ldh - 1 - ldh = 0.
		int hShift = -1 - ldh + hOffset;
		int wrShift = -1 + wrOffset;
		int wiShift = -1 + wiOffset;
		int workShift = -1 + workOffset;
		// Only the first character of job and compz is compared; Substring throws on an empty
		// string.
		job = job.Substring(0, 1);
		compz = compz.Substring(0, 1);
		wantT = this.comparer.CompareFirstLetter(job, StringLookup.GetString(1159766172));
		initZ = this.comparer.CompareFirstLetter(compz, StringLookup.GetString(1159766524));
		// wantZ is also set when initZ is, so initialising z implies updating it.
		wantZ = (initZ || this.comparer.CompareFirstLetter(compz, StringLookup.GetString(1159766079)));
		// Written before validation, so even a rejected or n == 0 call reports a workspace size of
		// at least 1.
		work[1 + workShift] = (double)Math.Max(1, n);
		isQuery = (lwork == -1);
		info = 0;
		// Checks run in argument order and stop at the first failure. info becomes minus that
		// argument's position, counting each array with its offset as one: job 1, compz 2, n 3,
		// ilo 4, ihi 5, ldh 7, ldz 11, lwork 13.
		if (!this.comparer.CompareFirstLetter(job, StringLookup.GetString(1159766143)) && !wantT)
		{
			info = -1;
		}
		else if (!this.comparer.CompareFirstLetter(compz, StringLookup.GetString(1159766508)) && !wantZ)
		{
			info = -2;
		}
		else if (n < 0)
		{
			info = -3;
		}
		else if (ilo < 1 || ilo > Math.Max(1, n))
		{
			info = -4;
		}
		else if (ihi < Math.Min(ilo, n) || ihi > n)
		{
			info = -5;
		}
		else if (ldh < Math.Max(1, n))
		{
			info = -7;
		}
		else if (ldz < 1 || (wantZ && ldz < Math.Max(1, n)))
		{
			info = -11;
		}
		else if (lwork < Math.Max(1, n) && !isQuery)
		{
			info = -13;
		}
		if (info != 0)
		{
			// The position is reported as a positive number, and nothing is computed.
			this.errorSink.ReportIllegalValue(StringLookup.GetString(1159773268), -info);
			return;
		}
		if (n == 0)
		{
			return;
		}
		if (isQuery)
		{
			// largeSolver writes its requirement into work[1], which is then raised to at least
			// max(1, n).
			this.largeSolver.xrj(wantT, wantZ, n, ilo, ihi, ref h, hOffset, ldh, ref wr, wrOffset, ref wi, wiOffset, ilo, ihi, ref z, zOffset, ldz, ref work, workOffset, lwork, ref info);
			work[1 + workShift] = Math.Max((double)Math.Max(1, n), work[1 + workShift]);
			return;
		}
		int i;
		// Rows before ilo and after ihi take their diagonal entry in wr and 0.0 in wi; only
		// ilo..ihi goes to a solver.
		for (i = 1; i <= ilo - 1; i++)
		{
			wr[i + wrShift] = h[i + i * ldh + hShift];
			wi[i + wiShift] = 0.0;
		}
		i = ihi + 1;
		while (i <= n)
		{
			wr[i + wrShift] = h[i + i * ldh + hShift];
			wi[i + wiShift] = 0.0;
			i++;
		}
		if (initZ)
		{
			// z is filled (with values 0.0 and 1.0) only after validation and before any solver
			// touches it.
			this.filler.FillTriangular(StringLookup.GetString(1159766017), n, n, 0.0, 1.0, ref z, zOffset, ldz);
		}
		// A one-row block needs no solver.
		if (ilo == ihi)
		{
			wr[ilo + wrShift] = h[ilo + ilo * ldh + hShift];
			wi[ilo + wiShift] = 0.0;
			return;
		}
		// nmin comes from tuning for code 12 and the job+compz pair. Because of the floor of 11,
		// any n of 11 or less uses smallSolver.
		nmin = this.tuning.rmw(12, StringLookup.GetString(1159773268), StringBuilderHelper.acgd(job, 1, 1) + StringBuilderHelper.acgd(compz, 1, 1), n, ilo, ihi, lwork);
		nmin = Math.Max(11, nmin);
		if (n > nmin)
		{
			this.largeSolver.xrj(wantT, wantZ, n, ilo, ihi, ref h, hOffset, ldh, ref wr, wrOffset, ref wi, wiOffset, ilo, ihi, ref z, zOffset, ldz, ref work, workOffset, lwork, ref info);
		}
		else
		{
			this.smallSolver.zrh(wantT, wantZ, n, ilo, ihi, ref h, hOffset, ldh, ref wr, wrOffset, ref wi, wiOffset, ilo, ihi, ref z, zOffset, ldz, ref info);
			// A positive info is the row where smallSolver stopped; largeSolver restarts on
			// ilo..kbot and its info becomes the result.
			if (info > 0)
			{
				kbot = info;
				if (n >= 49)
				{
					this.largeSolver.xrj(wantT, wantZ, n, ilo, kbot, ref h, hOffset, ldh, ref wr, wrOffset, ref wi, wiOffset, ilo, ihi, ref z, zOffset, ldz, ref work, workOffset, lwork, ref info);
				}
				else
				{
					// h's n×n block is copied into the 49×49 scratch, and element (n+1, n) and the
					// columns right of n are set to 0.0. largeSolver then runs on the padded copy,
					// with workVector as its workspace.
					this.matrixCopier.advv(StringLookup.GetString(1159766017), n, n, h, hOffset, ldh, ref this.workMatrix, hlStart, 49);
					this.workMatrix[n + 1 + n * 49 + hlOffset] = 0.0;
					this.filler.FillTriangular(StringLookup.GetString(1159766017), 49, 49 - n, 0.0, 0.0, ref this.workMatrix, 1 + (n + 1) * 49 + hlOffset, 49);
					this.largeSolver.xrj(wantT, wantZ, 49, ilo, kbot, ref this.workMatrix, hlStart, 49, ref wr, wrOffset, ref wi, wiOffset, ilo, ihi, ref z, zOffset, ldz, ref this.workVector, workLStart, 49, ref info);
					// Only the leading n×n block is copied back, and only when h is wanted or the
					// solver reported a failure.
					if (wantT || info != 0)
					{
						this.matrixCopier.advv(StringLookup.GetString(1159766017), n, n, this.workMatrix, hlStart, 49, ref h, hOffset, ldh);
					}
				}
			}
		}
		if (wantT || info != 0)
		{
			if (n > 2)
			{
				// Clears the n-2 by n-2 region starting at element (3, 1) with both fill values
				// 0.0. This is skipped for n ≤ 2, where that region would be empty.
				this.filler.FillTriangular(StringLookup.GetString(1159766484), n - 2, n - 2, 0.0, 0.0, ref h, 3 + ldh + hShift, ldh);
			}
		}
		// Final workspace report, never below max(1, n).
		work[1 + workShift] = Math.Max((double)Math.Max(1, n), work[1 + workShift]);
	}

	private aut tuning;

	private FirstLetterComparer comparer;

	private chx matrixCopier;

	private bsz smallSolver;

	private bnh largeSolver;

	private TriangularFiller filler;

	private ErrorSink errorSink;

	/// <summary>
	/// 2401 = 49 × 49. With workVector, this is per-instance scratch, overwritten by every call
	/// that takes the padded path.
	/// </summary>
	private double[] workMatrix = new double[2401];

	private double[] workVector = new double[49];
}
