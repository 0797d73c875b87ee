/// <summary>
/// Shading command fixed to ShadingKind.FunctionBased. The constructor hands the shared arguments
/// to ColorTransformBase and keeps coefficients, settings and transforms. The getters return those
/// same stored references, so a caller that changes a returned array changes this object too.
/// </summary>
internal sealed class FunctionSourceCommand : ColorTransformBase
{
	private readonly double[] coefficients;

	private readonly TransformMatrix settings;

	private readonly Brush3[] transforms;

	public FunctionSourceCommand(bool enabled, PropertyMap properties, BindingResult binding, RotatedRectangle? unit, double[] domain, double[] coefficients, TransformMatrix settings, Brush3[] transforms) : base(ShadingKind.FunctionBased, enabled, properties, binding, unit, domain)
	{
		this.coefficients = coefficients;
		this.settings = settings;
		this.transforms = transforms;
	}

	public double[] GetCoefficients()
	{
		return this.coefficients;
	}

	public TransformMatrix GetSettings()
	{
		return this.settings;
	}

	public override Brush3[] GetTransforms()
	{
		return this.transforms;
	}
}
