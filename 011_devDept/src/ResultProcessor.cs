/*
 * Holds helper objects, either passed in or built by the parameterless constructor, and uses them
 * in SolveEigenSystem, which works on 1-based, column-major arrays. Each array parameter comes
 * with a start position: element k of lambda sits at lambda[k + incfirstoutputdim - 1], and
 * position is a matrix with leading dimension inDim. After validating its inputs, the method
 * handles a single order directly. For several orders it solves each lambda through driver.pyz,
 * rebuilds Y, and derives new DY1 and DY2, using boxVarLens as three scratch blocks.
 */
using System;

internal sealed class ResultProcessor
{
	private WorkspaceBuffer workspace;

	private Initializer initializer;

	private Driver driver;

	private AuxiliaryRoutines auxiliary;

	private ErrorLog errorLog;

	private VectorMath2 vectorMath;

	private Context context;

	private VectorMath4 normMath;

	public ResultProcessor(WorkspaceBuffer aEval, Initializer aScal, Driver aDriver, AuxiliaryRoutines aArr, ErrorLog aErr, VectorMath2 aExpr, Context aVec, VectorMath4 aMat)
	{
		workspace = aEval;
		initializer = aScal;
		driver = aDriver;
		auxiliary = aArr;
		errorLog = aErr;
		vectorMath = aExpr;
		context = aVec;
		normMath = aMat;
	}

	/// <summary>
	/// Wires one Context into MachineParameters, ArrayReader, LevelEstimator and Pipeline, and one
	/// StringMatcher into AdapterFactory and AuxiliaryRoutines.
	/// </summary>
	public ResultProcessor()
	{
		WorkspaceBuffer aEval = new WorkspaceBuffer();
		StringMatcher aBase = new StringMatcher();
		Context aVec = new Context();
		ErrorLog aErr = new ErrorLog();
		EigenPairSolver aTrams = new EigenPairSolver();
		VectorMath2 aExpr = new VectorMath2();
		VectorMath4 aMat = new VectorMath4();
		MachineParameters aMult = new MachineParameters(aVec);
		ArrayReader aCopy = new ArrayReader(aVec);
		LevelEstimator aBmul = new LevelEstimator(aVec);
		Pipeline aBoth = new Pipeline(aVec, aMult, aCopy, aBmul);
		AdapterFactory aPolys = new AdapterFactory(aBase, aBoth);
		Initializer aScal = new Initializer(aBase, aPolys, aErr);
		Driver aDriver = new Driver(new ChannelSource(aPolys), aTrams, aPolys);
		AuxiliaryRoutines aArr = new AuxiliaryRoutines(aBase);
		workspace = aEval;
		initializer = aScal;
		driver = aDriver;
		auxiliary = aArr;
		errorLog = aErr;
		vectorMath = aExpr;
		context = aVec;
		normMath = aMat;
	}

	public void SolveEigenSystem(int whichBasisSet, int numberOfHarmonicOrders, ref double[] lambda, int incfirstoutputdim, ref double[] Y, int incsecondoutputdim, ref double[] DY1, int incthirdoutputdim, ref double[] DY2, int incfourthoutputdim, ref double[] NP, int incfifthoutputdim, ref double[] position, int incsixthoutputdim, int inDim, ref double[] outW, int incseventhoutputdim, ref double[] boxVarLens, int incoutputdim, ref int errorCode)
	{
		int num = 0;
		// These offsets turn a 1-based index k into an array position; num6 also subtracts inDim,
		// so position[k + c * inDim + num6] is row k of column c.
		int num2 = -1 + incfirstoutputdim;
		int num3 = -1 + incsecondoutputdim;
		int num5 = -1 + incfifthoutputdim;
		int num6 = -1 - inDim + incsixthoutputdim;
		int num7 = -1 + incseventhoutputdim;
		int num8 = -1 + incoutputdim;
		errorCode = 0;
		if (whichBasisSet < 0 || whichBasisSet > 1)
		{
			errorCode = -1;
		}
		else if (numberOfHarmonicOrders < 1)
		{
			errorCode = -2;
		}
		else if (inDim < numberOfHarmonicOrders)
		{
			errorCode = -9;
		}
		// Codes -1, -2 and -9 are reported as 1, 2 and 9, and nothing is written.
		if (errorCode != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923159271), -errorCode);
			return;
		}
		if (numberOfHarmonicOrders == 1)
		{
			// With one order, lambda is |Y[1]| and NP[1] equals it; basis set 1 also sets NP[2]
			// and row 1 of position column 2 to 1.
			lambda[1 + num2] = Math.Abs(Y[1 + num3]);
			NP[1 + num5] = lambda[1 + num2];
			if (whichBasisSet == 1)
			{
				NP[2 + num5] = 1.0;
				position[1 + 2 * inDim + num6] = 1.0;
			}
		}
		else
		{
			num = 1;
			while (num <= numberOfHarmonicOrders)
			{
				outW[num + num7] = context.Add(outW[num + num7], outW[num + num7]) - outW[num + num7];
				num++;
			}
			// boxVarLens holds three scratch blocks of numberOfHarmonicOrders entries, starting at
			// num9, num10 and num11; num12 and num13 let blocks 2 and 3 be indexed from 1.
			int num9 = 1;
			int num10 = num9 + numberOfHarmonicOrders;
			int num11 = num10 + numberOfHarmonicOrders;
			int num12 = num10 - 1;
			int num13 = num11 - 1;
			// The norm of Y is taken before Y is rescaled, and its square is passed to pyz.
			double num14 = normMath.ComputeNorm(numberOfHarmonicOrders, Y, incsecondoutputdim, 1);
			initializer.Scale(StringResources.GetString(923160835), 0, 0, num14, 1.0, numberOfHarmonicOrders, 1, ref Y, incsecondoutputdim, numberOfHarmonicOrders, ref errorCode);
			num14 *= num14;
			// Block 3 starts filled with 1.0 and builds up a product over all orders in the loop
			// below.
			auxiliary.FillBand(StringResources.GetString(923160851), numberOfHarmonicOrders, 1, 1.0, 1.0, ref boxVarLens, num11 + num8, numberOfHarmonicOrders);
			int num15 = inDim + num6;
			int num16 = 1;
			while (num16 <= numberOfHarmonicOrders)
			{
				// Fills lambda[k] and blocks 1 and 2 for order k; a nonzero errorCode stops the
				// method at once, leaving earlier results in place.
				driver.pyz(numberOfHarmonicOrders, num16, outW, incseventhoutputdim, Y, incsecondoutputdim, ref boxVarLens, num9 + num8, num14, ref lambda[num16 + num2], ref boxVarLens, num10 + num8, ref errorCode);
				if (errorCode != 0)
				{
					return;
				}
				boxVarLens[num13 + num16 + num8] = boxVarLens[num13 + num16 + num8] * boxVarLens[num16 + num8] * boxVarLens[num12 + num16 + num8];
				// NP[k] takes the negated entry k of block 1, and row k of position column 1 takes
				// the negated entry k + 1.
				NP[num16 + num5] = 0.0 - boxVarLens[num16 + num8];
				position[num16 + num15] = 0.0 - boxVarLens[num16 + 1 + num8];
				num = 1;
				while (num <= num16 - 1)
				{
					boxVarLens[num13 + num + num8] = boxVarLens[num13 + num + num8] * boxVarLens[num + num8] * boxVarLens[num12 + num + num8] / (outW[num + num7] - outW[num16 + num7]) / (outW[num + num7] + outW[num16 + num7]);
					num++;
				}
				for (int i = num16 + 1; i <= numberOfHarmonicOrders; i++)
				{
					boxVarLens[num13 + i + num8] = boxVarLens[num13 + i + num8] * boxVarLens[i + num8] * boxVarLens[num12 + i + num8] / (outW[i + num7] - outW[num16 + num7]) / (outW[i + num7] + outW[num16 + num7]);
				}
				num16++;
			}
			num = 1;
			while (num <= numberOfHarmonicOrders)
			{
				// Y becomes the square root of block 3's products, keeping each old sign.
				Y[num + num3] = MathUtil.CopySign(Math.Sqrt(Math.Abs(boxVarLens[num13 + num + num8])), Y[num + num3]);
				num++;
			}
			int num17 = 1;
			double bescale = 0.0;
			double cescale = 0.0;
			double escale;
			while (num17 <= numberOfHarmonicOrders)
			{
				double num18 = NP[num17 + num5];
				double num19 = lambda[num17 + num2];
				double num20 = 0.0 - outW[num17 + num7];
				if (num17 < numberOfHarmonicOrders)
				{
					// For k below the last order these take row k of position column 1 and outW[k
					// + 1]; they are used only for entries after k, and the last order has none.
					bescale = 0.0 - position[num17 + inDim + num6];
					cescale = 0.0 - outW[num17 + 1 + num7];
				}
				// Builds order k's vector in block 1 by dividing Y by differences against outW and
				// lambda[k].
				boxVarLens[num17 + num8] = (0.0 - Y[num17 + num3]) / num18 / (outW[num17 + num7] + num19);
				num = 1;
				while (num <= num17 - 1)
				{
					boxVarLens[num + num8] = Y[num + num3] / (context.Add(outW[num + num7], num20) - num18) / (outW[num + num7] + num19);
					num++;
				}
				for (int i = num17 + 1; i <= numberOfHarmonicOrders; i++)
				{
					boxVarLens[i + num8] = Y[i + num3] / (context.Add(outW[i + num7], cescale) + bescale) / (outW[i + num7] + num19);
				}
				// escale normalizes the dot products with DY1 and DY2, which are kept as entry k
				// of blocks 2 and 3 and, for basis set 1, as row k of position column 2.
				escale = normMath.ComputeNorm(numberOfHarmonicOrders, boxVarLens, incoutputdim, 1);
				boxVarLens[num12 + num17 + num8] = vectorMath.DotProduct(numberOfHarmonicOrders, boxVarLens, incoutputdim, 1, DY1, incthirdoutputdim, 1) / escale;
				boxVarLens[num13 + num17 + num8] = vectorMath.DotProduct(numberOfHarmonicOrders, boxVarLens, incoutputdim, 1, DY2, incfourthoutputdim, 1) / escale;
				if (whichBasisSet == 1)
				{
					position[num17 + 2 * inDim + num6] = escale;
				}
				num17++;
			}
			// Blocks 2 and 3 are copied into DY1 and DY2 only after all orders are done, because
			// every order's dot products read the original DY1 and DY2.
			workspace.CopyVector(numberOfHarmonicOrders, boxVarLens, num10 + num8, 1, ref DY1, incthirdoutputdim, 1);
			workspace.CopyVector(numberOfHarmonicOrders, boxVarLens, num11 + num8, 1, ref DY2, incfourthoutputdim, 1);
		}
	}
}
