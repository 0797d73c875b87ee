using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

/// <summary>
/// Holds a raw byte block. The constructor rejects null data.
/// </summary>
internal sealed class RawDataBlock : ExportBase
{
	public const string Symbol = "EI";

	private readonly IReadOnlyList<byte> data;

	public RawDataBlock(IReadOnlyList<byte> data)
	{
		this.data = data ?? throw new ArgumentNullException(ResourceStrings.GetString(984699240));
	}

	public IReadOnlyList<byte> GetData()
	{
		return data;
	}

	[SpecialName]
	public string Name()
	{
		return ResourceStrings.GetString(984699165);
	}

	public void WriteTo(Visitor visitor)
	{
		visitor.EndInlineImage(GetData());
	}

	/// <summary>
	/// Writes only the keyword and a trailing byte. The data bytes are written through WriteTo
	/// instead.
	/// </summary>
	public void WriteToStream(Stream target)
	{
		StreamWriterExtensions.WriteText(target, ResourceStrings.GetString(984699165), false);
		StreamWriterExtensions.WriteFalseByte(target);
	}

	public override string ToString()
	{
		return ResourceStrings.GetString(984699165);
	}
}
