/*
 * Wraps one decimal and emits it three ways: as a double to a visitor's SetTextRise, written to a
 * stream under a resource-string name, and as formatted text.
 */
using System.IO;

internal sealed class DecimalValue : ExportBase
{
	public const string Symbol = "Ts";

	private readonly decimal value;

	public DecimalValue(decimal value)
	{
		this.value = value;
	}

	public string Name
	{
		get
		{
			return ResourceStrings.GetString(984699940);
		}
	}

	public decimal GetValue()
	{
		return value;
	}

	public void WriteValue(Visitor visitor)
	{
		// The cast from decimal to double can round values that have many significant digits.
		visitor.SetTextRise((double)GetValue());
	}

	public void SaveToStream(Stream stream)
	{
		StreamWriterExtensions.WriteDecimalNamed(stream, GetValue(), ResourceStrings.GetString(984699940));
	}

	public override string ToString()
	{
		return string.Format(ResourceStrings.GetString(984722613), GetValue(), ResourceStrings.GetString(984699940));
	}
}
