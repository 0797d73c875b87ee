/*
 * Holds a mutable value struct of filter, wrap, border, bias, anisotropy and value-range settings,
 * with a factory that returns a filled-in default.
 */
using devDept.Graphics.Shaders;

public struct RenderSettings {
	public ShapeKind Shape;
	public FilterMode MinFilter;
	public FilterMode MagFilter;
	public FilterMode MipFilter;
	public float Bias;
	public int MaxAnisotropy;
	public WrapKind Wrap;
	public BorderStyle Border;
	public float MinValue;
	public float MaxValue;
	public static RenderSettings CreateDefault() {
		RenderSettings settings;
		// Starting from default(RenderSettings) zeroes every field first, so any field not
		// assigned below would keep its zero value.
		settings = default(RenderSettings);
		settings.Shape = ShapeKind.MinMagMipLinear;
		settings.MinFilter = FilterMode.Anisotropic;
		settings.MagFilter = FilterMode.Anisotropic;
		settings.MipFilter = FilterMode.Anisotropic;
		// MinValue and MaxValue span the whole float range.
		settings.MinValue = float.MinValue;
		settings.MaxValue = float.MaxValue;
		settings.Bias = 0;
		settings.MaxAnisotropy = 16;
		settings.Wrap = WrapKind.Wrap;
		settings.Border = default(BorderStyle);
		return settings;
	}
}
