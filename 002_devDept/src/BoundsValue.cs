/*
 * An immutable set of four decimal coordinates that acts as a report exporter. Render passes them,
 * converted to double, to a PDF drawing context as a rectangle. WriteTo serializes them as
 * separated decimals followed by an operator name and a terminator. GetName, WriteTo and ToString
 * all take that operator name from the same StringTable entry.
 */
using System;
using System.IO;

sealed class BoundsValue : IReportExporter
{
	public const String Symbol = "re";

	private readonly decimal left;

	private readonly decimal top;

	private readonly decimal right;

	private readonly decimal bottom;

	public BoundsValue(decimal left, decimal top, decimal right, decimal bottom)
	{
		this.left = left;
		this.top = top;
		this.right = right;
		this.bottom = bottom;
	}

	public String GetName() 
	{
		return StringTable.Get(-909074187);
	}
	
	public decimal GetLeft()
	{
		return left;
	}

	public decimal GetTop()
	{
		return top;
	}

	public decimal GetRight()
	{
		return right;
	}

	public decimal GetBottom()
	{
		return bottom;
	}

	/// <summary>
	/// Decimal values are converted to double here. They are passed to AddRectangle in stored
	/// order: left, top, right, bottom.
	/// </summary>
	public void Render(IPdfDrawingContext context)
	{
		context.AddRectangle((double)GetLeft(), (double)GetTop(), (double)GetRight(), (double)GetBottom());
	}

	/// <summary>
	/// Each value is followed by a separator. The operator text comes last, then the terminator, so
	/// the output is the four operands and then the operator name that GetName returns.
	/// </summary>
	public void WriteTo(Stream stream)
	{
		StreamWriterExtensions.WriteDecimal(stream, this.GetLeft());
		StreamWriterExtensions.WriteSeparator(stream);
		StreamWriterExtensions.WriteDecimal(stream, this.GetTop());
		StreamWriterExtensions.WriteSeparator(stream);
		StreamWriterExtensions.WriteDecimal(stream, this.GetRight());
		StreamWriterExtensions.WriteSeparator(stream);
		StreamWriterExtensions.WriteDecimal(stream, this.GetBottom());
		StreamWriterExtensions.WriteSeparator(stream);
		StreamWriterExtensions.WriteText(stream, StringTable.Get(-909074187), false);
		StreamWriterExtensions.WriteTerminator(stream);
	}

	/// <summary>
	/// Formats the same four values plus the operator name through a format string from the table.
	/// </summary>
	public override string ToString()
	{
		return string.Format(StringTable.Get(-909074285), new
		object[] { this.GetLeft(), this.GetTop(), this.GetRight(), this.GetBottom(), StringTable.Get(-909074187) });
	}
}
