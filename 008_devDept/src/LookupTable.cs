/*
 * Resolves integer keys to Vector2D colors, either from explicit color entries or from scalars,
 * and falls back to the Extent2 model when a key is absent.
 */
using System.Collections.Generic;
using RawGeometry;

internal sealed class LookupTable
{
	private readonly Extent2 colorModel;
	private readonly IReadOnlyDictionary<int, double> scalarValues;
	private readonly IReadOnlyDictionary<int, Vector2D> colorValues;

	public LookupTable(Extent2 colorModel, [Display] IReadOnlyDictionary<int, double> scalarValues, [Display] IReadOnlyDictionary<int, Vector2D> colorValues)
	{
		this.colorModel = colorModel;
		// A null dictionary becomes an empty one, so lookups never meet null and simply take the
		// fallback path.
		this.scalarValues = scalarValues ?? new Dictionary<int, double>(0);
		this.colorValues = colorValues ?? new Dictionary<int, Vector2D>(0);
	}

	public Extent2 GetColorModel()
	{
		return colorModel;
	}

	[Preserve]
	public IReadOnlyDictionary<int, double> ScalarValues
	{
		get
		{
			return scalarValues;
		}
	}

	[Preserve]
	public IReadOnlyDictionary<int, Vector2D> ColorValues
	{
		get
		{
			return colorValues;
		}
	}

	public Vector2D LookupColor(int key, double position)
	{
		Vector2D color;
		if (ColorValues.TryGetValue(key, out color))
		{
			return color;
		}
		// For a missing key, the color comes from the model's CenterAt at the given position.
		return GetColorModel().CenterAt(position);
	}

	public Vector2D LookupScalarColor(int key)
	{
		double value;
		if (ScalarValues.TryGetValue(key, out value))
		{
			// A scalar becomes a vector whose first part is 0; for example, 0.5 yields (0, 0.5).
			return new Vector2D(0d, value);
		}
		return GetColorModel().TopEdge();
	}
}
