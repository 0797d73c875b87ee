/*
 * Tries to improve labelled points of Model one at a time by moving each one along a weighted
 * average of neighbour-derived offsets, and keeps a move only when its score rises. MaxOverRange
 * walks a range of labels. FillNeighbors supplies each label's neighbours, either from Model or
 * from the table built by BuildCache. EvaluateBound drives SolveStep, which sizes the step and
 * hands it to RefineStep for a walk of trial positions. The Working, StateA, StateB, Constraints
 * and NodeSet buffers are shared scratch space that each call clears and refills, so calls on one
 * instance must not overlap. An applied move can be undone after a tolerance check.
 */
using System;

internal sealed class ContourSolver
{
	public MeshBuilder2 Model;

	public readonly Context2 Topology;

	public BoundedWork Frame;

	private bool checkTolerance;

	private SpectralSearch spectralSearch;

	/// <summary>
	/// Decides whether boundary samples are read and written alongside positions; IsRefined can
	/// only be true when this is true.
	/// </summary>
	public readonly bool IsFull;

	public readonly bool IsRefined;

	public bool UseCache;

	/// <summary>
	/// Forces the weighting argument to 1 and takes the spacing from yvh instead of yvg.
	/// </summary>
	public bool UnitWeights;

	public TriangleLocator Boundary;

	public ScratchSet Scratch = new ScratchSet();

	public UIntVector OffsetsA = new UIntVector();

	public UIntVector OffsetsB = new UIntVector();

	public PixelGrid Working = new PixelGrid();

	public IDoubleVector StateA = new IDoubleVector();

	public IDoubleVector StateB = new IDoubleVector();

	public PixelGrid Constraints = new PixelGrid();

	public UIntVector NodeSet = new UIntVector();

	/// <summary>
	/// The buffers are reserved for 128 entries up front, and EvaluateBound resizes them for each
	/// call. IsRefined needs both isFull and areBoundaryDerivativesDefined.
	/// </summary>
	public ContourSolver(MeshBuilder2 analysis, bool isFull, bool areBoundaryDerivativesDefined, bool isOptimizationDataDefined = true)
	{
		Model = analysis;
		Topology = analysis.ytd();
		Frame = analysis.ytf();
		checkTolerance = isOptimizationDataDefined;
		spectralSearch = new SpectralSearch(0.707, 2.0, new DimensionTag(3u));
		IsFull = isFull;
		IsRefined = isFull && areBoundaryDerivativesDefined;
		UseCache = false;
		UnitWeights = false;
		Working = new PixelGrid();
		Boundary = new TriangleLocator(Topology, Frame);
		Working.CanExpandInPlace(Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES), 128u, 1u);
		StateA.jik(128u, 1u);
		Constraints.CanExpandInPlace(2u, 128u, 1u);
		NodeSet.Reserve(128u, 1u);
	}

	/// <summary>
	/// Visits the labels from start up to end, so start must not exceed end, or the unsigned
	/// counter would wrap. The result starts at 1.0, so it is never below 1, and one neighbour list
	/// is reused for every label.
	/// </summary>
	public double MaxOverRange(uint start, uint end, UIntVector hullLabels, double arg4)
	{
		double val = 1.0;
		UIntVector neighbors = new UIntVector();
		neighbors.Reserve(64u, 1u);
		while (start != end)
		{
			FillNeighbors(hullLabels.GetValueAt(start), neighbors);
			double num = EvaluateBound(hullLabels.GetValueAt(start), arg4, neighbors);
			val = Math.Max(val, num);
			start++;
		}

		return val;
	}

	public double EvaluateBound(uint labelPosition, double arg2, UIntVector CNNDLabels)
	{
		uint num = CNNDLabels.GetLength();
		BloomFilterSet filter = Model.ywc();
		bool isNotIndexed = !filter.IsIndexed();
		// An empty neighbour list means no move, so the result is 1.0.
		if (num == 0)
		{
			return 1.0;
		}

		Working.Clear();
		StateA.__n3375b946e7ca7a186fa9e75c();
		StateB.__n3375b946e7ca7a186fa9e75c();
		Constraints.Clear();
		NodeSet.Clear();
		// If any buffer cannot grow to num rows (or to 3·(num/2) constraint slots, which is 6 for
		// num 5), the call returns 0.0 with Model untouched.
		if (!Working.CanExpandInPlace(Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES), num, 1u) || !StateA.jik(Convert.ToUInt32(num), 1u) || !StateB.jik(Convert.ToUInt32(num), 1u) || !Constraints.CanExpandInPlace(2u, 3u * (num / 2u), 1u) || !NodeSet.Reserve(Convert.ToUInt32(3u * (num / 2u)), 1u))
		{
			return 0.0;
		}

		Model.yuq(CNNDLabels, Working);
		// The weighting argument is honoured only in full mode without unit weights.
		if (!IsFull)
		{
			arg2 = 1.0;
		}

		if (UnitWeights)
		{
			arg2 = 1.0;
		}

		double[] array = new double[3];
		Sample P_deltaBoundaryPoint = new Sample();
		double num2 = SolveStep(labelPosition, arg2, CNNDLabels, ref array, ref P_deltaBoundaryPoint, StateB);
		// A ratio above 1 means a better position was found, and it is written into Model. array2
		// keeps the value read by ytr so that yts can write it back, and P_oldBoundaryPoint does
		// the same for the sample.
		if (num2 > 1.0)
		{
			double[] array2 = new double[3];
			Sample P_oldBoundaryPoint = new Sample(0.0);
			Model.ytr(labelPosition, array2);
			Model.yts(labelPosition, array);
			if (IsFull)
			{
				Model.ytt(labelPosition, P_oldBoundaryPoint);
				Model.ytu(labelPosition, P_deltaBoundaryPoint);
			}

			Model.yvm(CNNDLabels, StateB);
			// spectralSearch vets the new position only when the filter is not indexed. A failed
			// check restores the position and sample, passes the neighbour labels to yvn, and
			// reports 1.0 as if nothing moved.
			if (isNotIndexed && !spectralSearch.CheckBeyondTolerance(labelPosition, Frame, filter))
			{
				Model.yts(labelPosition, array2);
				if (IsFull)
				{
					Model.ytu(labelPosition, P_oldBoundaryPoint);
				}

				Model.yvn(CNNDLabels.GetBaseOffset(), CNNDLabels.GetEndOffset(), CNNDLabels);
				num2 = 1.0;
			}
		}

		return num2;
	}

	/// <summary>
	/// Returns the best score divided by the baseline, which is at least 1. It leaves the winning
	/// position in deltaCloudPoint, its sample in deltaBoundaryPoint and its StateA values in T_y.
	/// </summary>
	public double SolveStep(uint hullLocalPosition, double arg2, UIntVector CNNDLabels, ref double[] deltaCloudPoint, ref Sample deltaBoundaryPoint, IDoubleVector T_y)
	{
		uint num = Working.GetHeight();
		double[] array = new double[3];
		double[] array2 = new double[3];
		double[] array3 = new double[3];
		double[] P_deltaWeightedSum = new double[3];
		Sample P_deltaPoint = new Sample();
		Sample P_boundaryPoint2 = new Sample();
		WeightedAreaCalculator P_weighting = new WeightedAreaCalculator();
		InterpolationMath P_normal = new InterpolationMath();
		uint num2 = 40u;
		double minSpacing = 1.0;
		NodeSet.Clear();
		Constraints.Clear();
		Model.ytr(hullLocalPosition, array);
		Model.ytt(hullLocalPosition, P_deltaPoint);
		Model.ysq.__n194012e62472de45b560ea8c();
		double num3 = 0.0;
		// One pass per row of Working. Each row's offset is weighted by 1/spacing², capped at 1e6
		// for spacings at or below 0.001, which matches 1/0.001². From the third row on, or on
		// every row when the cache is in use, the row's nodes are collected into NodeSet.
		for (uint num4 = 0u; num4 < num; num4++)
		{
			uint num5 = CNNDLabels.GetValueAt(num4);
			uint coupledLabel = Working.RowOffset(num4);
			uint num6 = TetraElement.ntt(hullLocalPosition, coupledLabel, Working);
			double num7 = Model.yvg(num5);
			minSpacing = Math.Min(minSpacing, num7);
			if (UnitWeights)
			{
				num7 = Model.yvh(num5);
			}

			P_weighting.AccumulateWeightedArea(Topology, coupledLabel, Working, Frame, P_normal, arg2, UnitWeights, num6, P_deltaPoint, array3);
			double num8 = ((num7 > 0.001) ? (1.0 / (num7 * num7)) : 1000000.0);
			num3 += num8;
			VectorKernels.SubtractAll(array, array3);
			VectorKernels.ScaleAddAll(num8, 0u, array3, 0u, P_deltaWeightedSum);
			if (UseCache || num4 > 1)
			{
				TetraElement.nur(num6, coupledLabel, (UIntVector)Working, MeshUtilities2.IndexCollector.Create(NodeSet, Model.ysq));
			}
		}

		double val = double.MaxValue;
		double num9 = 1.0;
		double num10 = num9;
		double num11 = num9;
		double num12 = num9;
		double num13 = 0.0;
		// Over the collected nodes, this finds the nearest squared distance (val), the sum of
		// squared distances (num13), and the largest sample difference num12 from wke in full
		// mode. num12 never drops below 1.
		for (uint num14 = 0u; num14 < Convert.ToUInt32(NodeSet.GetLength()); num14++)
		{
			uint num15 = NodeSet.GetValueAt(num14);
			Model.ytr(num15, array2);
			Model.ytt(num15, P_boundaryPoint2);
			Constraints.MatchesMask(new uint[2] { hullLocalPosition, num15 }, 1u);
			double num16 = VectorKernels.DistSquaredAll(array, array2);
			val = Math.Min(val, num16);
			num13 += num16;
			if (IsFull)
			{
				num11 = Sample.wke(P_deltaPoint, P_boundaryPoint2);
			}

			num12 = Math.Max(num12, num11);
		}

		double num18 = 0.0;
		double num19 = 0.0;
		// num10 stays 1 unless the weighting is below 1, in which case ywz recomputes it from
		// Constraints.
		if (arg2 < 1.0)
		{
			Model.ywz(Constraints, true, ref num10, ref num18, ref num19);
		}

		// num13 becomes the square root of the summed squares divided by num, the row count.
		num13 = Math.Sqrt(num13 / (double)num);
		val = Math.Sqrt(val);
		if (num3 > 0.0)
		{
			VectorMath.Scale(1.0 / num3, P_deltaWeightedSum);
		}

		double num20 = VectorMath.Length(P_deltaWeightedSum);
		// A weighted offset that is negligible against that spread means no move, so the ratio is
		// 1.
		if (num20 < 1E-12 * num13)
		{
			return 1.0;
		}

		// The offset length is clipped to num13.
		if (num20 > num13)
		{
			VectorMath.Scale(num13 / num20, P_deltaWeightedSum);
			num20 = num13;
		}

		// The step fraction is min(minSpacing, half the nearest distance over the offset length)
		// divided by num12, clamped to [0.0025, 0.25], then snapped so its reciprocal is whole,
		// with at most 40 steps. For example, 0.3 clamps to 0.25 and gives 4 steps (num21 = 1),
		// while 0.003 becomes 1/333 and gives 40 steps (num21 ≈ 0.12).
		num3 = Math.Min(minSpacing, 0.5 * (val / num20)) / num12;
		num3 = Math.Min(num3, 0.25);
		num3 = Math.Max(num3, 0.0025);
		double num21 = 1.0 / num3;
		num21 = MeshUtilities.RoundHalfUp(num21);
		num3 = 1.0 / num21;
		uint num22 = Math.Min(num2, (uint)num21);
		num21 = (double)num22 * num3;
		VectorMath.Scale(num3, P_deltaWeightedSum);
		// When num12 above 1, multiplied by the total travel, exceeds 5% of num13, Boundary is
		// prepared so that RefineStep can fall back on it.
		bool flag = (num12 - 1.0) * (num20 * num21) > 0.05 * num13;
		if (flag)
		{
			Boundary.Select(hullLocalPosition, Working);
		}

		double arg4;
		// The baseline score num23 also seeds arg4, so RefineStep only reports positions that beat
		// it.
		double num23 = (arg4 = MetricMode.aabg(num10, minSpacing, arg2));
		RefineStep(hullLocalPosition, ref array, P_deltaPoint, ref P_deltaWeightedSum, arg2, Boundary, flag, num22, ref arg4, ref deltaCloudPoint, ref deltaBoundaryPoint, T_y);
		arg4 = Math.Max(num23, arg4);
		return arg4 / num23;
	}

	/// <summary>
	/// Tries the positions cloudPoint + k·deltaCloudPoint for k = 1, 2, …. k advances only after a
	/// trial beats arg8, and the walk stops at nbr_iterations or at the first trial that does not
	/// improve. Each trial is written into Model for scoring and then reverted, so Model ends
	/// unchanged and the best trial comes out only through arg8 to arg11.
	/// </summary>
	public void RefineStep(uint cloudLabel, ref double[] cloudPoint, Sample boundaryPoint1, ref double[] deltaCloudPoint, double arg4, TriangleLocator basisFunction, bool arg6, uint nbr_iterations, ref double arg8, ref double[] arg9, ref Sample arg10, IDoubleVector arg11)
	{
		double[] array = ArrayOps.zzd(0u, cloudPoint);
		Sample candidate = new Sample();
		candidate.wjt(boundaryPoint1);
		double rob = 0.0;
		double unusedA = 0.0;
		double unusedB = 0.0;
		double num = 1.0;
		// ptr carries lug's lookup position from one trial to the next.
		uint ptr = uint.MaxValue;
		uint num2 = 0u;
		bool flag;
		do
		{
			bool found = false;
			VectorKernels.CopyVectorAll(cloudPoint, array);
			VectorKernels.ScaleAddAll(num, 0u, deltaCloudPoint, 0u, array);
			if (IsRefined)
			{
				found = Model.lug(array, ref ptr, candidate);
			}

			if (!found && arg6)
			{
				// The locator is positioned once, on the first trial. A failed evaluation ends the
				// walk before anything is written.
				if (num2 == 0)
				{
					basisFunction.Locate(array);
				}

				found = basisFunction.TryEvaluate(num, candidate);
				if (!found)
				{
					break;
				}
			}

			if (!found && !arg6)
			{
				candidate.wjt(boundaryPoint1);
			}

			Model.yts(cloudLabel, array);
			if (IsFull)
			{
				Model.ytu(cloudLabel, candidate);
			}

			double num3 = 0.0;
			// If yvl fails, the score stays 0 and the walk stops unless arg8 is negative.
			if (Model.yvl(Working, StateA, 1E-12))
			{
				double num4 = (num3 = VectorMath.Max(StateA));
				if (arg4 < 1.0)
				{
					Model.ywz(Constraints, true, ref rob, ref unusedA, ref unusedB);
					num3 = MetricMode.aabg(rob, num4, arg4);
				}
			}

			flag = num3 > arg8;
			if (flag)
			{
				arg9 = ArrayOps.zzd(0u, array);
				arg10.wjt(candidate);
				arg11.jie(StateA);
				arg8 = num3;
				num++;
			}

			Model.yts(cloudLabel, cloudPoint);
			if (IsFull)
			{
				Model.ytu(cloudLabel, boundaryPoint1);
			}

			num2++;
		}
		while (num2 < nbr_iterations && flag);
	}

	/// <summary>
	/// Copies the labels into Scratch and lets ywv build OffsetsA and OffsetsB from them.
	/// FillNeighbors reads from this table until ResetCache is called.
	/// </summary>
	public void BuildCache(UIntVector vertexLabels, uint order)
	{
		Scratch.Clear();
		ArrayFiller.CopyRange(vertexLabels.GetBaseOffset(), vertexLabels.GetEndOffset(), vertexLabels, Scratch.GetBaseOffset(), Scratch);
		Model.ywv(Scratch, order, OffsetsA, OffsetsB);
		UseCache = true;
	}

	public void ResetCache()
	{
		Scratch.Clear();
		OffsetsA.Clear();
		OffsetsB.Clear();
		UseCache = false;
	}

	public void FillNeighbors(uint position, UIntVector vertexLabels)
	{
		vertexLabels.Clear();
		if (!UseCache)
		{
			bool value = false;
			// If ywh leaves the flag false, any partial result is discarded.
			Model.ywh(position, vertexLabels, ref value, uint.MaxValue);
			if (!value)
			{
				vertexLabels.Clear();
			}
		}
		else
		{
			// A label that is absent from Scratch gets an empty list. Otherwise its neighbours are
			// the OffsetsB entries from OffsetsA[num] up to OffsetsA[num + 1].
			uint num = Scratch.gmv(position);
			if (num == uint.MaxValue)
			{
				return;
			}

			ArrayFiller.CopyRange(OffsetsB.GetBaseOffset() + OffsetsA.GetValueAt(num), OffsetsB.GetBaseOffset() + OffsetsA.GetValueAt(num + 1), OffsetsB, vertexLabels.GetBaseOffset(), vertexLabels);
		}
	}
}
