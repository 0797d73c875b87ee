using System;
using System.Runtime.CompilerServices;

/// <summary>
/// Holds per-point arrays as given; no length check ties them to each other or to the base values.
/// </summary>
internal sealed class RadialSeries : ColorTransformBase
{

	public RadialSeries(bool completed, PropertyMap properties, BindingResult binding, RotatedRectangle? bounds, double[] values, double[] xValues, double[] yValues, Brush3[] transforms, bool[] enabledFlags) : base(ShadingKind.Radial, completed, properties, binding, bounds, values)
	{
		this.xValues = xValues;
		this.yValues = yValues;
		this.transforms = transforms;
		this.enabledFlags = enabledFlags;
	}

	public double[] GetXValues()
	{
		return this.xValues;
	}

	public double[] GetYValues()
	{
		return this.yValues;
	}

	[SpecialName]
	public override Brush3[] GetTransforms()
	{
		return this.transforms;
	}

	public bool[] GetEnabledFlags()
	{
		return this.enabledFlags;
	}



	private readonly double[] xValues;
	private readonly double[] yValues;
	private readonly Brush3[] transforms;
	private readonly bool[] enabledFlags;
}
