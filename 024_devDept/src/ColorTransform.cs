using System;
using System.Collections.Generic;

internal sealed class ColorTransform
{

	public ColorTransform(System.ValueTuple<double, double, double> whitePoint, ColorSpace3 colorSpace)
	{
		this.colorSpace = colorSpace;
		// Each primary's chromaticity (x, y) gives the column (x/y, 1, (1-x-y)/y). The columns are
		// scaled so that together they sum to the reference white. For example, x=0.64 and y=0.33
		// give the column (1.939, 1, 0.091) before scaling.
		this.projector = new ColorProjector(whitePoint, colorSpace.WhitePoint, (ColorProjector.ProjectionMode)1);
		double firstX = colorSpace.Red.Item1;
		double firstY = colorSpace.Red.Item2;
		double secondX = colorSpace.Green.Item1;
		double secondY = colorSpace.Green.Item2;
		double thirdX = colorSpace.Blue.Item1;
		double thirdY = colorSpace.Blue.Item2;
		double firstRatio = firstX / firstY;
		int firstUnit = 1;
		double firstRest = (1.0 - firstX - firstY) / firstY;
		double secondRatio = secondX / secondY;
		int secondUnit = 1;
		double secondRest = (1.0 - secondX - secondY) / secondY;
		double thirdRatio = thirdX / thirdY;
		int thirdUnit = 1;
		double thirdRest = (1.0 - thirdX - thirdY) / thirdY;
		System.ValueTuple<double, double, double> scales = new Matrix3x32(firstRatio, secondRatio, thirdRatio, firstUnit, secondUnit, thirdUnit, firstRest, secondRest, thirdRest).Inverse().Transform(colorSpace.WhitePoint);
		double firstScale = scales.Item1;
		double secondScale = scales.Item2;
		double thirdScale = scales.Item3;
		Matrix3x32 mapping = new Matrix3x32(firstScale * firstRatio, secondScale * secondRatio, thirdScale * thirdRatio, firstScale * firstUnit, secondScale * secondUnit, thirdScale * thirdUnit, firstScale * firstRest, secondScale * secondRest, thirdScale * thirdRest);
		// The inverse maps projected values back to linear components of this color space.
		this.inverseMatrix = mapping.Inverse();
	}


	public Func<System.ValueTuple<double, double, double>, System.ValueTuple<double, double, double>> DecodeFunction
	{
		get
		{
			return this.decodeFunction;
		}
		set
		{
			this.decodeFunction = value;
		}
	}


	public Func<System.ValueTuple<double, double, double>, System.ValueTuple<double, double, double>> EncodeFunction
	{
		get
		{
			return this.encodeFunction;
		}
		set
		{
			this.encodeFunction = value;
		}
	}


	public Matrix3x32 GetBaseMatrix()
	{
		return this.baseMatrix;
	}


	public void SetBaseMatrix(Matrix3x32 matrix)
	{
		this.baseMatrix = matrix;
	}


	public Matrix3x32 GetWorkingMatrix()
	{
		return this.workingMatrix;
	}


	public void SetWorkingMatrix(Matrix3x32 matrix)
	{
		this.workingMatrix = matrix;
	}


	public System.ValueTuple<double, double, double> Convert(System.ValueTuple<double, double, double> color)
	{
		// The order is user transforms, projection to the reference white, inverse matrix, the
		// space's transfer curve, and then clamping to 0..1.
		System.ValueTuple<double, double, double> transformed = this.ApplyTransforms(color);
		System.ValueTuple<double, double, double> projected = this.projector.Project(transformed);
		System.ValueTuple<double, double, double> linear = this.inverseMatrix.Transform(projected);
		double first = this.colorSpace.GetCompanding().Invoke(linear.Item1);
		double second = this.colorSpace.GetCompanding().Invoke(linear.Item2);
		double third = this.colorSpace.GetCompanding().Invoke(linear.Item3);
		return new System.ValueTuple<double, double, double>(ColorTransform.Clamp(first), ColorTransform.Clamp(second), ColorTransform.Clamp(third));
	}


	private System.ValueTuple<double, double, double> ApplyTransforms(System.ValueTuple<double, double, double> color)
	{
		// The decode function, base matrix, encode function and working matrix run in that order;
		// all default to identity.
		System.ValueTuple<double, double, double> decoded = this.DecodeFunction(color);
		System.ValueTuple<double, double, double> based = this.GetBaseMatrix().Transform(decoded);
		System.ValueTuple<double, double, double> encoded = this.EncodeFunction(based);
		return this.GetWorkingMatrix().Transform(encoded);
	}


	private static double Clamp(double v)
	{
		if (v < 0.0)
		{
			return 0.0;
		}
		if (v > 1.0)
		{
			return 1.0;
		}
		return v;
	}



	private Func<System.ValueTuple<double, double, double>, System.ValueTuple<double, double, double>> decodeFunction = (System.ValueTuple<double, double, double> z) => z;


	private Func<System.ValueTuple<double, double, double>, System.ValueTuple<double, double, double>> encodeFunction = delegate(System.ValueTuple<double, double, double> z)
	{
		return z;
	};


	private Matrix3x32 baseMatrix = Matrix3x32.Identity;


	private Matrix3x32 workingMatrix = Matrix3x32.Identity;



	private readonly ColorSpace3 colorSpace;



	private readonly ColorProjector projector;



	private readonly Matrix3x32 inverseMatrix;
}
