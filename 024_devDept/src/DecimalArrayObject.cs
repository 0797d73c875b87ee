using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

sealed class DecimalArrayObject : IBlobSerializer
{
	public const string Symbol = "d";

	private readonly WeightedSeries data;

	public DecimalArrayObject(decimal[] values, int count)
	{
		data = new WeightedSeries(count, values);
	}

	[global::System.Runtime.CompilerServices.SpecialName]
	public string GetText()
	{
		return StringTable.lha(873858778);
	}

	public WeightedSeries GetArray()
	{
		return data;
	}

	public void SaveTo(IDrawingContext context)
	{
		context.ApplyFilter(GetArray());
	}

	public void LoadFrom(Stream stream)
	{
		StreamWriterExtensions.WriteText(stream, StringTable.lha(873884751), false);
		for (int i = 0; i < GetArray().Values.Count; i++)
		{
			StreamWriterExtensions.WriteDecimal(stream, GetArray().Values[i]);
			if (i < GetArray().Values.Count - 1)
			{
				StreamWriterExtensions.WriteSeparator(stream);
			}
		}
		StreamWriterExtensions.WriteText(stream, StringTable.lha(873884855), false);
		StreamWriterExtensions.WriteSeparator(stream);
		StreamWriterExtensions.WriteDecimal(stream, (decimal)GetArray().GetOffset());
		StreamWriterExtensions.WriteSeparator(stream);
		StreamWriterExtensions.WriteText(stream, StringTable.lha(873858778), false);
		StreamWriterExtensions.WriteTerminator(stream);
	}

	public override string ToString()
	{
		return string.Format(StringTable.lha(873906380),
			GetArray().Values,
			GetArray().GetOffset(),
			StringTable.lha(873858778));
	}
}
