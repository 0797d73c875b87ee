/*
 * Holds two decimals, exposed as low and high and tagged with the symbol "d0". LoadFrom writes
 * them to the given stream, and ToString labels them as creation and modified.
 */
using System.IO;

internal sealed class DecimalBounds2 : IBlobSerializer
{
	public const string Symbol = "d0";

	private readonly decimal _creation;

	private readonly decimal _modified;

	public DecimalBounds2(decimal creation, decimal modified)
	{
		_creation = creation;
		_modified = modified;
	}

	public string GetText()
	{
		return "d0";
	}

	public decimal GetLow()
	{
		return _creation;
	}

	public decimal GetHigh()
	{
		return _modified;
	}

	public void SaveTo(IDrawingContext context)
	{
	}

	public void LoadFrom(Stream stream)
	{
		// The output order is the low value, then a separator, then the high value named with
		// "d0".
		StreamWriterExtensions.WriteDecimal(stream, GetLow());
		StreamWriterExtensions.WriteSeparator(stream);
		StreamWriterExtensions.WriteNamedDecimal(stream, GetHigh(), "d0");
	}

	public override string ToString()
	{
		return string.Format("Creation: {0}, Modified: {1}, (BEnd), {2}", GetLow(), GetHigh(), "d0");
	}
}
