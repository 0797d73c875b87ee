using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
sealed class ObjectRef
{
	private readonly TextEncodingKind document;
	private readonly ushort number;private readonly ushort generation;private readonly ushort flags;
	private readonly string label;

	public ObjectRef(TextEncodingKind document, ushort number,
		ushort generation, ushort flags, string label)
	{
		this.document = document;
		this.number
			= number;
		this.generation= generation;

		this.flags = flags;

		this.label = label ??
			throw new ArgumentNullException(
				StringTable.lha(873877520));
	}
	public TextEncodingKind GetDocument()
	{
		return document;
	}
	public ushort GetNumber()
	{
		return number;
	}
	public ushort GetGeneration()
	{
		return generation;
	}
	public ushort GetFlags()
	{
		return flags;
	}

	public string GetLabel()
	{
		return label;
	}
	public override string ToString()
	{
		return string.Format(StringTable.lha(873877535),
			GetDocument(),
			GetFlags(),
			 GetLabel());
	}
}
