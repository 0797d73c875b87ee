using System;
using System.Runtime.CompilerServices;

/// <summary>
/// Header fields of one binary record. Owner is reached only through the accessor pair.
/// </summary>
internal sealed class RecordHeader : BindableBase
{
	[SpecialName]
	public OwnerRef GetOwner()
	{
		return this.owner;
	}

	[SpecialName]
	public void SetOwner(OwnerRef value)
	{
		this.owner = value;
	}

	OwnerRef BindableBase.GetRootNode() { return GetOwner(); }
	void BindableBase.SetRootNode(OwnerRef value) { SetOwner(value); }

	private OwnerRef owner;

	public ushort MajorVersion;

	public string Name;

	public string Title;

	public string Author;

	public string Description;

	public uint Size;

	public uint Offset;

	public uint Length;

	public ushort Flags;

	public ushort Kind;

	public ushort Level;

	public ushort Index;

	public ushort Count;

	public ushort Width;

	public ushort Height;

	public ushort Depth;

	public uint Capacity;

	public string Path;

	public uint Checksum;

	public HeaderItem[] Items;

	public BlockInfo Target;
}
