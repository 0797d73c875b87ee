/*
 * Turns lengths into subdivision points along a polyline or a single segment, using helpers from
 * IntegratorBase, ContourOps and Integrator2. The static Integrate overloads reduce their inputs
 * to one length, either a segment length or a vector norm, and hand it to Evaluate. The Subdivide
 * methods size their point arrays by order and first clear the caller's containers. They choose a
 * segment count from the length, clamped by minCount and maxCount, and write the interior points
 * and weights into those containers.
 */
using System;

internal sealed class Integrator : IntegratorBase
{
	public uint order;

	public static uint SharedOrder;

	public Integrator(uint order)
	{
		this.order = order;
		// Each construction overwrites the static SharedOrder, so it holds the order of the last
		// instance constructed.
		SharedOrder = this.order;
	}

	public static double Integrate(double[] start, double[] end, double lower, double upper, bool even)
	{
		return Integrate(ContourOps.Length(start, end), lower, upper, even);
	}

	public static double Integrate(double[] values, double lower, double upper, bool even)
	{
		return Integrate(ArrayCopier.Norm(values), lower, upper, even);
	}

	public static double Integrate(double length, double lower, double upper, bool even)
	{
		return Evaluate(length, lower, upper, even);
	}

	public static double IntegrateWithError(double[] start, double[] end, double lower, double upper, bool even)
	{
		// Gives the same result as Integrate with the same arguments.
		return Integrate(start, end, lower, upper, even);
	}

	public static double IntegrateWithError(double[] values, double lower, double upper, bool even, ref double lowerRatio, ref double upperRatio)
	{
		double length = ArrayCopier.Norm(values);
		// The ratios are the length divided by each bound, so a zero bound gives an infinite or
		// NaN ratio under double division.
		lowerRatio = length / lower;
		upperRatio = length / upper;
		return Integrate(length, lower, upper, even);
	}

	public static double ComputeDistance(ScalarValue value)
	{
		// Feeds the same value to both arguments of Combine.
		return Combine((double)new ScalarValue((double)value), (double)new ScalarValue((double)value));
	}

	public double ComputeDistance(ScalarValue first, ScalarValue second)
	{
		return Combine((double)new ScalarValue((double)first), (double)new ScalarValue((double)second));
	}

	public double Subdivide(Context2 context, IndexedSequence indices, Bounds2 values, NodalVector parameters, double tolerance, bool even, uint minCount, uint maxCount, Context2 points, NodalVector weights, Bounds2 interpolated)
	{
		uint count = indices.Length();
		uint divisor = Convert.ToUInt32(even ? 2 : 1);
		double total = 0.0;
		double[] point = new double[order];
		Bounds2 lengths = new Bounds2();
		points.Clear();
		weights.Clear();
		interpolated.Clear();
		// lengths holds running totals: entry k is the summed length of the first k segments,
		// starting from 0, so segment lengths 2 and 3 give 0, 2, 5.
		lengths.Reserve(count, 1u);
		lengths.Append(0.0);
		for (uint i = 0u; i < count - 1u; i++)
		{
			uint start = Convert.ToUInt32(indices[i]);
			uint end = Convert.ToUInt32(indices[i + 1u]);
			double startParameter = parameters[i];
			double endParameter = parameters[i + 1u];
			double[] startPoint = new double[order];
			ContourOps.GetPoint(context.GetIndex(start), (Bounds2)context, 0u, startPoint, order);
			double[] endPoint = new double[order];
			ContourOps.GetPoint(context.GetIndex(end), (Bounds2)context, 0u, endPoint, order);
			total += IntegrateWithError(startPoint, endPoint, startParameter, endParameter, false);
			lengths.Append(total);
		}
		// The count is raised to at least 1 and to minCount, then capped by maxCount, so maxCount
		// wins when it is lower. An even request then bumps an odd count up by one, which can
		// exceed maxCount.
		uint segments = IntegratorBase.SegmentCount(total, divisor);
		segments = Math.Max(segments, 1u);
		segments = Math.Max(segments, minCount);
		segments = Math.Min(segments, maxCount);
		if (even && (segments & 1u) != 0u)
		{
			segments++;
		}
		// A total below tolerance, or a single segment, returns the length with the output
		// containers left empty.
		if (total < tolerance || segments == 1u)
		{
			return total;
		}
		double step = total / segments;
		// From here segments counts interior points: n segments need n - 1 points between them.
		segments--;
		// If any container cannot reserve space, the method returns 0.0 instead of the length.
		if (!points.Reserve(order, segments, 1u) || !weights.Reserve(segments, 1u) || !interpolated.Reserve(segments, 1u))
		{
			return 0.0;
		}
		// position only moves forward, since the targets grow with i. Example: lengths 0, 2, 5
		// with 5 segments give step 1. Target 1 stops at 2 (segment 0, fraction 0.5); target 3
		// moves on to 5 (segment 1, fraction (3 - 2) / 3).
		uint position = lengths.GetStart() + 1u;
		for (uint i = 0u; i < segments; i++)
		{
			double target = (i + 1u) * step;
			while (lengths.GetValue(position) < target)
			{
				position++;
			}
			uint segment = position - lengths.GetStart() - 1u;
			uint start = Convert.ToUInt32(indices[segment]);
			uint end = Convert.ToUInt32(indices[segment + 1u]);
			double startParameter = parameters[segment];
			double endParameter = parameters[segment + 1u];
			double fraction = 0.0;
			// A zero-length segment keeps fraction 0 instead of dividing by zero.
			if (lengths.GetValue(position) > lengths.GetValue(position - 1u))
			{
				fraction = (target - lengths.GetValue(position - 1u)) / (lengths.GetValue(position) - lengths.GetValue(position - 1u));
			}
			double parameter = IntegratorBase.MapParameter(fraction, startParameter, endParameter);
			double weight = IntegratorBase.Weight(parameter, startParameter, endParameter);
			weights.IsEqualTo(weight);
			ContourOps.Interpolate(parameter, context.GetIndex(start), context, context.GetIndex(end), context, 0u, point, order);
			Integrator2.AddPoint(point, points);
			// Values are blended only when the caller supplied some, using the same segment index
			// as parameters.
			if (!values.IsEmpty())
			{
				double value = values[segment] + parameter * (values[segment + 1u] - values[segment]);
				interpolated.Append(value);
			}
		}
		return total;
	}

	public void Subdivide(double[] start, double[] end, double startParameter, double endParameter, double length, bool even, uint minCount, uint maxCount, Context2 points, NodalVector weights)
	{
		uint divisor = Convert.ToUInt32(even ? 2 : 1);
		double[] point = new double[order];
		points.Clear();
		weights.Clear();
		uint segments = IntegratorBase.SegmentCount(length, divisor);
		segments = Math.Max(segments, 1u);
		segments = Math.Max(segments, minCount);
		segments = Math.Min(segments, maxCount);
		if (even && (segments & 1u) != 0u)
		{
			segments++;
		}
		// There is no early return here: one segment yields no points. step is 1 over the original
		// count, so 4 segments give points at fractions 0.25, 0.5 and 0.75.
		segments--;
		if (points.Reserve(order, segments, 1u) && weights.Reserve(segments, 1u))
		{
			double step = 1.0 / (double)(segments + 1u);
			for (uint i = 0u; i < segments; i++)
			{
				double parameter = IntegratorBase.MapParameter((double)(i + 1u) * step, startParameter, endParameter);
				double weight = IntegratorBase.Weight(parameter, startParameter, endParameter);
				weights.IsEqualTo(weight);
				ContourOps.Lerp(parameter, start, end, point);
				Integrator2.AddPoint(point, points);
			}
		}
	}

	public bool Subdivide(double[] start, double[] end, double startParameter, double endParameter, double fraction, double[] result, ref double weight)
	{
		double[] direction = new double[order];
		ContourOps.Subtract(end, start, direction);
		double parameter = IntegratorBase.MapParameter(fraction, (double)new ScalarValue(startParameter), (double)new ScalarValue(endParameter));
		weight = IntegratorBase.Weight(parameter, startParameter, endParameter);
		ContourOps.Lerp(parameter, start, end, result);
		// Always reports success.
		return true;
	}
}
