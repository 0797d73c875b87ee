/*
 * Holds four decimal components and writes them in three forms. A visitor receives them converted
 * to double. A stream gets them with a marker byte after each value and a trailing tag. ToString
 * gives formatted text ending with the tag.
 */
using System.IO;

internal sealed class DecimalVector4 : ExportBase
{
	public const string Symbol = "v";

	private readonly decimal x;
	private readonly decimal y;
	private readonly decimal z;
	private readonly decimal w;

	public DecimalVector4(decimal x, decimal y, decimal z, decimal w)
	{
		this.x = x;
		this.y = y;
		this.z = z;
		this.w = w;
	}

	public string GetTag()
	{
		return ResourceStrings.GetString(984692703);
	}

	public decimal GetX()
	{
		return x;
	}

	public decimal GetY()
	{
		return y;
	}

	public decimal GetZ()
	{
		return z;
	}

	public decimal GetW()
	{
		return w;
	}

	public void Serialize(Visitor visitor)
	{
		// Converting to double rounds away any decimal digits beyond double precision.
		visitor.VisitValues((double)GetX(), (double)GetY(), (double)GetZ(), (double)GetW());
	}

	public void Serialize(Stream stream)
	{
		// The stream layout is X, Y, Z and W, each followed by a true byte, then the tag text and
		// a closing false byte.
		StreamWriterExtensions.WriteDecimal(stream, GetX());
		StreamWriterExtensions.WriteTrueByte(stream);
		StreamWriterExtensions.WriteDecimal(stream, GetY());
		StreamWriterExtensions.WriteTrueByte(stream);
		StreamWriterExtensions.WriteDecimal(stream, GetZ());
		StreamWriterExtensions.WriteTrueByte(stream);
		StreamWriterExtensions.WriteDecimal(stream, GetW());
		StreamWriterExtensions.WriteTrueByte(stream);
		// The same resource id as GetTag, so the written tag matches what GetTag returns.
		StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984692703), false);
		StreamWriterExtensions.WriteFalseByte(stream);
	}

	public override string ToString()
	{
		return string.Format(ResourceStrings.GetString(984699286), GetX(), GetY(), GetZ(), GetW(), ResourceStrings.GetString(984692703));
	}
}
