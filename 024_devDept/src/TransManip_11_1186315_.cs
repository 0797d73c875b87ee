using System;
using System.Runtime.CompilerServices;



internal sealed class ComponentTriple
{

	public ComponentTriple(PropertyMap properties)
	{
		// Properties are required; a missing or non-array component entry is a parse error, as is
		// an array shorter than three.
		if (properties == null)
		{
			throw new ArgumentNullException(StringTable.lha(873955989));
		}
		Expression2 value;
		ReadOnlyCommandList components = null;
		if (properties.TryGet(InternedString.Key522, out value))
		{
			components = value as ReadOnlyCommandList;
		}
		if (components == null)
		{
			throw new ParseException(string.Format(StringTable.lha(873955968), value));
		}
		if (components.GetValue().Count < 3)
		{
			throw new ParseException(string.Format(StringTable.lha(873956039), components));
		}
		// Only the first three entries are read; any extra entries are ignored.
		this.first = ItemExtensions.GetItemAt(components, 0).ToInt();
		this.second = ItemExtensions.GetItemAt(components, 1).ToInt();
		this.third = ItemExtensions.GetItemAt(components, 2).ToInt();
		// The sum is computed once here because the components are readonly.
		this.sum = this.FirstComponent() + this.SecondComponent() + this.ThirdComponent();
	}

	public int FirstComponent()
	{
		return this.first;
	}

	public int SecondComponent()
	{
		return this.second;
	}

	public int ThirdComponent()
	{
		return this.third;
	}

	public int ComponentSum()
	{
		return this.sum;
	}



	private readonly int first;
	private readonly int second;
	private readonly int third;
	private readonly int sum;
}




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
