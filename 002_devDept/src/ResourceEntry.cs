using System;
using System.Collections.Generic;

/// <summary>
/// An immutable named byte payload with its owning PdfStream; the label is the only field allowed
/// to be null.
/// </summary>
internal sealed class ResourceEntry
{
	private readonly string name;

	private readonly string label;

	private readonly IReadOnlyList<byte> data;

	private readonly PdfStream owner;

	internal ResourceEntry(string titleBlockName, string dwgName, IReadOnlyList<byte> data, PdfStream dwgType)
	{
		name = titleBlockName ?? throw new ArgumentNullException("titleBlockName");
		label = dwgName;
		this.data = data ?? throw new ArgumentNullException("data");
		owner = dwgType ?? throw new ArgumentNullException("dwgType");
	}

	public string GetName()
	{
		return name;
	}

	public string GetLabel()
	{
		return label;
	}

	public IReadOnlyList<byte> GetData()
	{
		return data;
	}

	public PdfStream GetOwner()
	{
		return owner;
	}

	/// <summary>
	/// Calls GetDictionary on the owner, which the constructor ensures is never null.
	/// </summary>
	public override string ToString()
	{
		return string.Format("Titleblock {0}, Type DWG {1}", GetName(), GetOwner().GetDictionary());
	}
}
