/*
 * Models the "j" content-stream operator, which carries a line-join mode of 0–2; any other mode
 * throws. Render passes the mode to the drawing context. ToString gives the number followed by the
 * operator, e.g. "1j", and WriteTo hands the same pair to the stream writer.
 */
using System;
using System.IO;

internal sealed class NegateOp : IReportExporter
{
	public const string Symbol = "j";

	private readonly LineJoin options;

	public NegateOp(int options) : this((LineJoin) options)
	{
	}

	public NegateOp(LineJoin options)
	{
		if ((int) options < 0 || (int) options > 2)
			throw new ArgumentException("Unknown BlockOptions " + options);

		this.options = options;
	}

	public string GetName()
	{
		return Symbol;
	}

	public LineJoin GetMode()
	{
		return options;
	}

	public void Render(IPdfDrawingContext context)
	{
		context.SetImage(GetMode());
	}

	public void WriteTo(Stream stream)
	{
		StreamWriterExtensions.WriteNamedDecimal(stream, (int) GetMode(), GetName());
	}

	public override string ToString()
	{
		return String.Format("{0}{1}", (int)GetMode(), GetName());
	}
}
