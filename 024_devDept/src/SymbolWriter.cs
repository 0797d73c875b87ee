using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
internal sealed class SymbolWriter : IBlobSerializer
{
	public const string Symbol = "B";

	public static readonly SymbolWriter Instance;

	private SymbolWriter()
	{
	}

	public string GetText()
	{
		return StringTable.lha(873857506);
	}

	public void SaveTo(IDrawingContext context)
	{
		context.DrawImageScaled(BooleanFormat.NonZero, false);
	}

	public void LoadFrom(Stream stream)
	{
		StreamWriterExtensions.WriteText(stream, StringTable.lha(873857506), false);
		StreamWriterExtensions.WriteTerminator(stream);
	}

	public override string ToString()
	{
		return StringTable.lha(873857506);
	}

	/// <summary>
	/// Only one instance exists. The constructor is private.
	/// </summary>
	static SymbolWriter()
	{
		Instance = new SymbolWriter();
	}
}
