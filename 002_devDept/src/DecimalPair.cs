/*
 * Holds two decimals used as a translate step: Render applies them to a drawing context, and
 * WriteTo writes first, second and the StringTable name, each followed by a separator.
 */
using System.IO;
using System.Runtime.CompilerServices;

internal sealed class DecimalPair : IReportExporter
{
	public const string Symbol = "l";

	private readonly decimal first;

	private readonly decimal second;

	public DecimalPair(decimal first, decimal second)
	{
		this.first = first;
		this.second = second;
	}

	[SpecialName]
	public string GetName()
	{
		return StringTable.plg(-908904339);
	}

	public decimal GetFirst()
	{
		return first;
	}

	public decimal GetSecond()
	{
		return second;
	}

	public void Render(IPdfDrawingContext A_0)
	{
		// The decimals become doubles here, so digits beyond double precision are lost.
		A_0.Translate((double)GetFirst(), (double)GetSecond());
	}

	public void WriteTo(Stream A_0)
	{
		StreamWriterExtensions.WriteDecimal(A_0, GetFirst());
		StreamWriterExtensions.WriteSeparator(A_0);
		StreamWriterExtensions.WriteDecimal(A_0, GetSecond());
		StreamWriterExtensions.WriteSeparator(A_0);
		StreamWriterExtensions.WriteText(A_0, StringTable.plg(-908904339), false);
		StreamWriterExtensions.WriteSeparator(A_0);
	}

	public override string ToString()
	{
		return string.Format(StringTable.plg(-908867950), GetFirst(), GetSecond(), StringTable.plg(-908904339));
	}
}
