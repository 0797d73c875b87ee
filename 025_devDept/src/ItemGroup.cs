using System;

/// <summary>
/// Host is a plain stored reference; setting it raises no change notification.
/// </summary>
internal sealed class ItemGroup : BindableBase
{
	private OwnerRef host = null;

	public BlockInfo Sink;

	public uint Flags;

	public char Separator;

	public char Terminator;

	public bdp[] Items;

	public OwnerRef Host
	{
		get
		{
			return host;
		}
		set
		{
			host = value;
		}
	}

	OwnerRef BindableBase.GetRootNode() { return Host; }
	void BindableBase.SetRootNode(OwnerRef value) { Host = value; }
}
