using System;

internal sealed class BlockedSolver2
{
	private JacobianBuilder jacobianBuilder;

	private SymmetricRankUpdater rankUpdater;

	private BandReducer2 bandReducer;

	private ErrorLog errorLog;

	private StringMatcher stringMatcher;

	private BufferPool2 bufferPool;

	public BlockedSolver2(JacobianBuilder materialFunctions, SymmetricRankUpdater common, BandReducer2 dsptrf, ErrorLog fputil, StringMatcher fm, BufferPool2 fa)
	{
		jacobianBuilder = materialFunctions;
		rankUpdater = common;
		bandReducer = dsptrf;
		errorLog = fputil;
		stringMatcher = fm;
		bufferPool = fa;
	}

	public BlockedSolver2()
	{
		Buffer3 buffer = new Buffer3();
		StringMatcher matcher = new StringMatcher();
		ErrorLog log = new ErrorLog();
		Context context = new Context();
		MagnitudeCalculator magnitudeCalculator = new MagnitudeCalculator();
		VectorMath4 vectorMath4 = new VectorMath4();
		MatrixColumnScaler columnScaler = new MatrixColumnScaler();
		VectorMath2 vectorMath2 = new VectorMath2();
		ArrayPool arrayPool = new ArrayPool();
		TimerSource timerSource = new TimerSource();
		MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
		MachineParameters machineParameters = new MachineParameters(context);
		ArrayReader arrayReader = new ArrayReader(context);
		LevelEstimator levelEstimator = new LevelEstimator(context);
		Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
		Dispatcher2 dispatcher = new Dispatcher2(new AdapterFactory(matcher, pipeline), magnitudeCalculator, vectorMath4, columnScaler);
		TriangularMultiplier triangularMultiplier = new TriangularMultiplier(matcher, log);
		JacobianBuilder builder = new JacobianBuilder(buffer, multiplier, dispatcher, columnScaler, triangularMultiplier, matcher, vectorMath2);
		SymmetricRankUpdater updater = new SymmetricRankUpdater(matcher, log);
		BandMatrixUpdater bandUpdater = new BandMatrixUpdater(matcher, log);
		BandReducer2 reducer = new BandReducer2(buffer, dispatcher, triangularMultiplier, bandUpdater, log, matcher, vectorMath2);
		BufferPool2 pool = new BufferPool2(arrayPool, timerSource);
		jacobianBuilder = builder;
		rankUpdater = updater;
		bandReducer = reducer;
		errorLog = log;
		stringMatcher = matcher;
		bufferPool = pool;
	}

	public void ComputeBlocked(string norm, int nb, ref double[] df, int startdf, int lddf, ref double[] dh, int incdh, ref double[] scale, int incscale, ref double[] sumsq, int incsumsq, ref double[] r, int ldr, int nr, ref int info)
	{
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		int num4 = 0;
		int num5 = 0;
		int num6 = 0;
		int num7 = 0;
		int num8 = 0;
		int num9 = 0;
		int num10 = -1 - lddf + startdf;
		int num11 = -1 + incdh;
		int num12 = -1 + incscale;
		int num13 = -1 + incsumsq;
		int num14 = -1 + ldr;
		norm = norm.Substring(0, 1);
		info = 0;
		if (!stringMatcher.IsSameInitial(norm, StringResources.GetString(923160912)) && !stringMatcher.IsSameInitial(norm, StringResources.GetString(923160904)))
		{
			info = -1;
		}
		else if (nb < 0)
		{
			info = -2;
		}
		else if (lddf < Math.Max(1, nb))
		{
			info = -4;
		}
		else if (nr < 1 && nr != -1)
		{
			info = -9;
		}
		if (info == 0)
		{
			num2 = bufferPool.ResolveParameter(1, StringResources.GetString(923158902), norm, nb, -1, -1, -1);
			num4 = nb * num2;
			r[1 + num14] = num4;
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923158902), -info);
			return;
		}
		if (nr == -1)
		{
			return;
		}
		if (nb == 0)
		{
			r[1 + num14] = 1.0;
			return;
		}
		num9 = nb;
		num = 1;
		if (num2 > 1 && num2 < nb)
		{
			num9 = Math.Max(num2, bufferPool.ResolveParameter(3, StringResources.GetString(923158902), norm, nb, -1, -1, -1));
			if (num9 < nb)
			{
				num5 = nb;
				num = num5 * num2;
				if (nr < num)
				{
					num2 = Math.Max(nr / num5, 1);
					num3 = bufferPool.ResolveParameter(2, StringResources.GetString(923158902), norm, nb, -1, -1, -1);
					if (num2 < num3)
					{
						num9 = nb;
					}
				}
			}
			else
			{
				num9 = nb;
			}
		}
		else
		{
			num2 = 1;
		}
		if (stringMatcher.IsSameInitial(norm, StringResources.GetString(923160912)))
		{
			num6 = nb - ((nb - num9 + num2 - 1) / num2 * num2 + 1) + 1;
			num = nb - num2 + 1;
			while ((-num2 < 0) ? (num >= num6 + 1) : (num <= num6 + 1))
			{
				jacobianBuilder.ReducePanel(norm, num + num2 - 1, num2, ref df, startdf, lddf, ref scale, incscale, ref sumsq, incsumsq, ref r, ldr, num5);
				rankUpdater.SymmetricRankUpdate(norm, StringResources.GetString(923160699), num - 1, num2, -1.0, df, 1 + num * lddf + num10, lddf, r, ldr, num5, 1.0, ref df, startdf, lddf);
				num7 = num;
				while (num7 <= num + num2 - 1)
				{
					df[num7 - 1 + num7 * lddf + num10] = scale[num7 - 1 + num12];
					dh[num7 + num11] = df[num7 + num7 * lddf + num10];
					num7++;
				}
				num += -num2;
			}
			bandReducer.ReduceBand(norm, num6, ref df, startdf, lddf, ref dh, incdh, ref scale, incscale, ref sumsq, incsumsq, ref num);
		}
		else
		{
			num = 1;
			while ((num2 < 0) ? (num >= nb - num9) : (num <= nb - num9))
			{
				jacobianBuilder.ReducePanel(norm, nb - num + 1, num2, ref df, num + num * lddf + num10, lddf, ref scale, num + num12, ref sumsq, num + num13, ref r, ldr, num5);
				rankUpdater.SymmetricRankUpdate(norm, StringResources.GetString(923160699), nb - num - num2 + 1, num2, -1.0, df, num + num2 + num * lddf + num10, lddf, r, num2 + 1 + num14, num5, 1.0, ref df, num + num2 + (num + num2) * lddf + num10, lddf);
				num8 = num;
				while (num8 <= num + num2 - 1)
				{
					df[1 + num8 + num8 * lddf + num10] = scale[num8 + num12];
					dh[num8 + num11] = df[num8 + num8 * lddf + num10];
					num8++;
				}
				num += num2;
			}
			bandReducer.ReduceBand(norm, nb - num + 1, ref df, num + num * lddf + num10, lddf, ref dh, num + num11, ref scale, num + num12, ref sumsq, num + num13, ref num6);
		}
		r[1 + num14] = num4;
	}
}
