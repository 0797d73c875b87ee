/*
 * Converts a colour from a source space into a target RGB space, with channels clamped to 0..1.
 * The constructor derives the XYZ-to-RGB matrix once from the target's primaries and white point,
 * and sets up a Bradford adaptation from the source white point to the target's. Transform then
 * applies the settable stages in order: ToLinear, the forward matrix, FromLinear and the backward
 * matrix. It then adapts the white point, converts to RGB and applies the target transfer
 * function. Until they are replaced, those four stages pass values through unchanged.
 */
using System;

internal sealed class ColorPipeline
{
	private readonly ColorSpaces spaces;
	private readonly Matrix3x3 xyzToRgb;
	private readonly ChromaticAdaptation adaptation;
	/// <summary>
	/// The identity defaults let Transform run before any caller replaces these stages.
	/// </summary>
	private Func<ValueTuple<double, double, double>, ValueTuple<double, double, double>> toLinear = value => value;
	private Func<ValueTuple<double, double, double>, ValueTuple<double, double, double>> fromLinear = value => value;
	private Matrix3x3 forwardMatrix = Matrix3x3.Identity;
	private Matrix3x3 backwardMatrix = Matrix3x3.Identity;

	public ColorPipeline(ValueTuple<double, double, double> sourceWhitePoint, ColorSpaces spaces)
	{
		this.spaces = spaces;
		adaptation = new ChromaticAdaptation(sourceWhitePoint, spaces.WhitePoint, ChromaticAdaptation.AdaptationMethod.Bradford);

		double redX = spaces.RedPrimary.Item1;
		double redY = spaces.RedPrimary.Item2;
		double greenX = spaces.GreenPrimary.Item1;
		double greenY = spaces.GreenPrimary.Item2;
		double blueX = spaces.BluePrimary.Item1;
		double blueY = spaces.BluePrimary.Item2;

		// Each primary's xy chromaticity becomes XYZ with Y fixed at 1: X = x / y and Z = (1 - x -
		// y) / y. For x 0.64 and y 0.33, X is about 1.94 and Z is about 0.09.
		double xr = redX / redY;
		double yr = 1d;
		double zr = (1d - redX - redY) / redY;
		double xg = greenX / greenY;
		double yg = 1d;
		double zg = (1d - greenX - greenY) / greenY;
		double xb = blueX / blueY;
		double yb = 1d;
		double zb = (1d - blueX - blueY) / blueY;

		// Solves for per-primary weights so that full red, green and blue together add up to the
		// target white point.
		ValueTuple<double, double, double> scale = new Matrix3x3(xr, xg, xb, yr, yg, yb, zr, zg, zb).Inverse().Transform(spaces.WhitePoint);
		double sr = scale.Item1;
		double sg = scale.Item2;
		double sb = scale.Item3;

		Matrix3x3 rgbToXyz = new Matrix3x3(sr * xr, sg * xg, sb * xb, sr * yr, sg * yg, sb * yb, sr * zr, sg * zg, sb * zb);
		// Only this inverse is kept, because Transform goes from XYZ to RGB.
		xyzToRgb = rgbToXyz.Inverse();
	}

	public Func<ValueTuple<double, double, double>, ValueTuple<double, double, double>> ToLinear
	{
		get { return toLinear; }
		set { toLinear = value; }
	}

	public Func<ValueTuple<double, double, double>, ValueTuple<double, double, double>> FromLinear
	{
		get { return fromLinear; }
		set { fromLinear = value; }
	}

	public Matrix3x3 GetForwardMatrix()
	{
		return forwardMatrix;
	}

	public void SetForwardMatrix(Matrix3x3 matrix)
	{
		forwardMatrix = matrix;
	}

	public Matrix3x3 GetBackwardMatrix()
	{
		return backwardMatrix;
	}

	public void SetBackwardMatrix(Matrix3x3 matrix)
	{
		backwardMatrix = matrix;
	}

	/// <summary>
	/// The order matters: the white-point adaptation works on the XYZ result of the user stages,
	/// and the transfer function is applied before clamping.
	/// </summary>
	public ValueTuple<double, double, double> Transform(ValueTuple<double, double, double> color)
	{
		ValueTuple<double, double, double> xyz = ApplyMatrices(color);
		ValueTuple<double, double, double> adapted = adaptation.Adapt(xyz);
		ValueTuple<double, double, double> rgb = xyzToRgb.Transform(adapted);
		double red = spaces.GetTransferFunction().Invoke(rgb.Item1);
		double green = spaces.GetTransferFunction().Invoke(rgb.Item2);
		double blue = spaces.GetTransferFunction().Invoke(rgb.Item3);
		return new ValueTuple<double, double, double>(ClampUnit(red), ClampUnit(green), ClampUnit(blue));
	}

	private ValueTuple<double, double, double> ApplyMatrices(ValueTuple<double, double, double> color)
	{
		ValueTuple<double, double, double> linear = ToLinear.Invoke(color);
		ValueTuple<double, double, double> forward = GetForwardMatrix().Transform(linear);
		ValueTuple<double, double, double> decoded = FromLinear.Invoke(forward);
		return GetBackwardMatrix().Transform(decoded);
	}

	/// <summary>
	/// Out-of-gamut results are cut to the nearest bound, e.g. -0.2 becomes 0 and 1.3 becomes 1.
	/// </summary>
	private static double ClampUnit(double value)
	{
		if (value < 0d)
			return 0d;
		if (value > 1d)
			return 1d;
		return value;
	}
}
