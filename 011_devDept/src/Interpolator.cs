using System;
using System.Collections.Generic;
using System.Diagnostics;
internal sealed class Interpolator
{
	private double scale;

	private double tolerance;

	private Geometry2 gradients = new Geometry2();

	private IDoubleVector offsets = new IDoubleVector();

	private IDoubleVector residuals = new IDoubleVector();

	private IDoubleVector gradientNorms = new IDoubleVector();

	private IDoubleVector inverseNorms = new IDoubleVector();

	private IDoubleVector directions = new IDoubleVector();

	public Interpolator(double tolerance = 0.001)
	{
		scale = 0.0;
		this.tolerance = tolerance;
	}

	public bool Solve(Geometry2 geometry, List<Triangle4> triangles, ref double[] point, ref double value)
	{
		uint count = (uint)triangles.Count;
		double toleranceSquared = tolerance * tolerance;
		ProductIntegrator integrator = new ProductIntegrator();
		double[] direction = new double[3];
		double[] center = new double[3];
		double step = 0.0;
		double norm;
		double initialNorm = 0.0;
		uint iteration = 0u;
		value = double.MinValue;
		Prepare(geometry, triangles, ref center, ref scale);
		if (scale <= 0.0)
		{
			return false;
		}
		// Prepare gives back the variance, and from here on scale holds its inverse.
		scale = 1.0 / scale;
		VectorKernels.SubtractAll(center, point);
		uint previous;
		// Runs at most count+1 times. It stops early once the squared step length drops to
		// tolerance² times the squared direction length of the first improving pass.
		do
		{
			ComputeResiduals(point, residuals);
			bool improved = integrator.EvaluateMaxProduct(gradients, inverseNorms, residuals, scale, direction, ref value);
			norm = VectorMath.SquaredNorm(direction);
			if (improved && initialNorm == 0.0)
			{
				initialNorm = norm;
			}
			step = ComputeMaxStep(residuals, direction, value);
			LineSearch(integrator, direction, point, ref step);
			VectorKernels.ScaleAddAll(step, 0u, direction, 0u, point);
			norm *= step * step;
			previous = iteration;
			iteration = previous + 1u;
		}
		while (previous < count && toleranceSquared * initialNorm < norm);
		VectorKernels.CopyWhole(center, point);
		return value > 0.0;
	}

	private void Prepare(Geometry2 geometry, List<Triangle4> triangles, ref double[] center, ref double variance)
	{
		uint count = Convert.ToUInt32(triangles.Count);
		Triangle4 triangle = new Triangle4();
		double[] values = new double[3];
		gradients.Clear();
		offsets.Clear();
		residuals.Clear();
		gradientNorms.Clear();
		inverseNorms.Clear();
		gradients.TryReshapeFast(3u, count, 1u);
		offsets.Reserve(count, 1u);
		gradientNorms.Reserve(count, 1u);
		inverseNorms.Reserve(count, 1u);
		residuals.Resize(count);
		directions.Resize(count);
		ArrayOps.FillArray(center, 0.0);
		for (uint i = 0u; i < count; i++)
		{
			triangle = triangles[Convert.ToInt32(i)];
			VectorKernels.AccumulateTriple(geometry.ToOffset(triangle.NodeAt(0u)), geometry, 0u, center);
			VectorKernels.AccumulateTriple(geometry.ToOffset(triangle.NodeAt(1u)), geometry, 0u, center);
			VectorKernels.AccumulateTriple(geometry.ToOffset(triangle.NodeAt(2u)), geometry, 0u, center);
		}
		// center is the mean of all 3*count vertices.
		VectorMath.Scale(1.0 / (3u * count), center);
		variance = 0.0;
		double distance;
		for (uint i = 0u; i < count; i++)
		{
			triangle = triangles[Convert.ToInt32(i)];
			triangle.AverageValues(geometry, values);
			distance = VectorKernels.DistSquaredAll(values, center);
			variance += distance;
		}
		variance /= count;
		for (uint i = 0u; i < count; i++)
		{
			triangle = triangles[Convert.ToInt32(i)];
			triangle.ComputeGradient(geometry, ref values);
			gradients.TryLoad(values, 1u);
			double gradientNorm = VectorMath.SquaredNorm(values);
			gradientNorms.Add(gradientNorm);
			// A zero gradient keeps 0 as its inverse instead of dividing by zero.
			if (gradientNorm > 0.0)
			{
				gradientNorm = 1.0 / gradientNorm;
			}
			inverseNorms.Add(gradientNorm);
			double offset = VectorKernels.DotDiffTriple(0u, center, geometry.ToOffset(triangle.NodeAt(0u)), geometry, 0u, values);
			offsets.Add(offset);
		}
	}

	private void ComputeResiduals(double[] point, IDoubleVector target)
	{
		VectorKernels.CopyVectorAll(offsets, target);
		ArrayMath.AccumulateUnit(gradients, point, target, 1);
	}

	private double ComputeMaxStep(IDoubleVector residual, double[] direction, double value)
	{
		uint length = residual.GetLength();
		double step = double.MaxValue;
		VectorMath.Fill(0.0, directions);
		ArrayMath.AccumulateUnit(gradients, direction, directions, 1);
		for (uint i = 0u; i < length; i++)
		{
			double rate = directions.GetAt(i);
			if (rate < 0.0)
			{
				double inverse = 1.0 / rate;
				if (value >= 0.0)
				{
					double gradientNorm = gradientNorms.GetAt(i);
					// A falling residual limits the step so it stays at least sqrt(value*|g|²), or
					// at least zero when value is negative.
					step = Math.Min(step, (Math.Sqrt(value * gradientNorm) - residual.GetAt(i)) * inverse);
				}
				else
				{
					double current = residual.GetAt(i);
					step = Math.Min(step, -(current * inverse));
				}
			}
		}
		// With no limiting residual, or a negative limit, the step becomes 0, not unbounded.
		if (step == double.MaxValue || step < 0.0)
		{
			step = 0.0;
		}
		return step;
	}

	private double LineSearch(ProductIntegrator integrator, double[] direction, double[] point, ref double step)
	{
		// The tolerance is 5% of the bracket, floored at 1e-12. Example: step 0.4 gives 0.02. The
		// chosen step comes back through step.
		double precision = Math.Max(0.05 * step, 1E-12);
		double result = 0.0;
		double lower = 0.0;
		double upper = step;
		ProductIntegrator.LogLikelihoodTerm term = new ProductIntegrator.LogLikelihoodTerm(gradients, inverseNorms, offsets, residuals, scale, direction, point);
		Minimizer.FindMinimumSampled(ref lower, ref step, ref upper, term, 6u, ref result);
		Minimizer.SearchMinimumDefault(ref lower, ref step, ref upper, term, 0.0, precision, ref result);
		return result;
	}
}
