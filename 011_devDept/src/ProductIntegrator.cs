/*
 * Two numeric routines over a Geometry2 model and vectors that are walked from their start index.
 * EvaluateMaxProduct scans values against weights, tracks the smallest signed weighted square and
 * builds result from model rows. LogLikelihoodTerm.Evaluate scores a step as -0.5 times the log of
 * a product over Work, or returns a large penalty when that product is unusable.
 */
using System;

internal sealed class ProductIntegrator
{
	public ProductIntegrator()
	{
	}

	public bool EvaluateMaxProduct(Geometry2 model, IDoubleVector weights, IDoubleVector values, double tolerance, double[] result, ref double minimum)
	{
		uint length = values.GetLength();
		uint valueIndex = values.GetStartIndex();
		uint weightIndex = weights.GetStartIndex();
		VectorMath.Fill(0d, result);
		minimum = double.MaxValue;
		for (uint h = 0u; h < length; h++, valueIndex++, weightIndex++)
		{
			double value = values[valueIndex];
			double weight = weights[weightIndex];
			// The weighted square carries the sign of value: value 2 with weight 3 gives 12, and
			// value -1 with weight 4 gives -4. Once a product like that sets minimum negative,
			// later positive values stop adding to result.
			double product = value * value * weight;
			if (value < 0d)
				product = -product;
			if (product < minimum)
				minimum = product;
			if (value > 0d && minimum > 0d)
				VectorKernels.AxpyTriple(1d / value, model.ToOffset(h), model, 0u, result);
			else if (value <= 0d && product == minimum)
				VectorKernels.CopyThree(model.ToOffset(h), model, 0u, result);
		}
		// Returns true only when at least one element was scanned and every product was positive.
		// An empty scan leaves minimum at MaxValue, and a zero weight gives a product of 0, so
		// both return false.
		return minimum > 0d && minimum < double.MaxValue;
	}

	internal class LogLikelihoodTerm
	{
		public readonly Geometry2 Model;
		public readonly IDoubleVector Primary;
		public readonly IDoubleVector Secondary;
		public IDoubleVector Work;
		public readonly double Scale;
		public readonly double[] Coefficients;
		public double[] Parameters = new double[3];

		protected LogLikelihoodTerm()
		{
		}

		public LogLikelihoodTerm(Geometry2 model, IDoubleVector primary, IDoubleVector secondary, IDoubleVector work, double scale, double[] coefficients, double[] parameters)
		{
			Model = model;
			Primary = primary;
			Secondary = secondary;
			Work = work;
			Scale = scale;
			Coefficients = coefficients;
			Parameters = parameters;
		}

		public virtual double Evaluate(double step)
		{
			uint length = Work.GetLength();
			double[] trial = ArrayOps.CopyFrom(0u, Parameters);
			double result = 1d;
			uint workIndex = Work.GetStartIndex();
			uint primaryIndex = Primary.GetStartIndex();
			// This is the smallest positive normal double. A Work maximum or a product at or below
			// it takes the penalty branch, which keeps Log away from zero and negative arguments.
			double minPositive = 2.2250738585072014e-308;
			VectorKernels.ScaleAddAll(step, 0u, Coefficients, 0u, trial);
			VectorKernels.CopyVectorAll(Secondary, Work);
			ArrayMath.AccumulateUnit(Model, trial, Work, 1);
			double maximum = VectorMath.Max(Work);
			if (maximum > minPositive)
			{
				for (uint g = 0u; g < length; g++, workIndex++, primaryIndex++)
				{
					double workValue = Work[workIndex];
					double primaryValue = Primary[primaryIndex];
					result *= workValue * Work[workIndex] * (primaryValue * Scale);
				}
			}
			if (maximum > minPositive && result > minPositive)
				result = -0.5 * Math.Log(result);
			else
				result = (1d + Math.Abs(maximum)) * 1e+12;
			return result;
		}
	}
}
