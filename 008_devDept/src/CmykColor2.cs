/*
 * Holds an immutable CMYK colour as four decimals fixed at construction and exposes them through
 * accessor methods. Paint hands the four values, in cyan, magenta, yellow, black order, to a call
 * chain reached from the visitor. Serialize writes each value followed by a WriteTrueByte marker,
 * then the model text from ResourceStrings, then a closing WriteFalseByte.
 */
#region

using System;
using System.IO;
using System.Runtime.CompilerServices;

#endregion

internal sealed class CmykColor2 : ExportBase
{
	public const String Symbol = "K";
	private readonly Decimal cyanValue;
	private readonly Decimal magentaValue;

	private readonly Decimal yellowValue;
	private readonly Decimal blackValue;

	public CmykColor2(Decimal cyan, Decimal magenta, Decimal yellow, Decimal black)
	{
		cyanValue = cyan;
		magentaValue = magenta;
		yellowValue = yellow;
		blackValue = black;
	}

	[SpecialName]
	public String ColorModel()
	{
		return ResourceStrings.GetString(984692351);
	}

	public Decimal Cyan()
	{
		return cyanValue;
	}

	public Decimal Magenta()
	{
		return magentaValue;
	}

	public Decimal Yellow()
	{
		return yellowValue;
	}

	public Decimal Black()
	{
		return blackValue;
	}

	public void Paint(Visitor visitor)
	{
		visitor.__n6c673d9c0db3005ca71a90aa().otq().__ne8b5214601cfc98610952b9c(Cyan(), Magenta(), Yellow(), Black());
	}

	/// <summary>
	/// The write order is the stream layout: each component with its marker, then the model text,
	/// then the final marker. Reordering these calls changes the bytes produced.
	/// </summary>
	public void Serialize(Stream stream)
	{
		StreamWriterExtensions.WriteDecimal(stream, Cyan());
		StreamWriterExtensions.WriteTrueByte(stream);
		StreamWriterExtensions.WriteDecimal(stream, Magenta());
		StreamWriterExtensions.WriteTrueByte(stream);
		StreamWriterExtensions.WriteDecimal(stream, Yellow());
		StreamWriterExtensions.WriteTrueByte(stream);
		StreamWriterExtensions.WriteDecimal(stream, Black());
		StreamWriterExtensions.WriteTrueByte(stream);
		StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984692351), false);
		StreamWriterExtensions.WriteFalseByte(stream);
	}

	public override String ToString()
	{
		return String.Format(ResourceStrings.GetString(984699286), Cyan(), Magenta(), Yellow(), Black(), ResourceStrings.GetString(984692351));
	}
}
