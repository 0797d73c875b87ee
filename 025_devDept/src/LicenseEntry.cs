/// <summary>
/// Plain data record with public layout fields and an Owner back-reference. Cache starts as an
/// empty buffer rather than null. The explicit root-node methods read and write Owner.
/// </summary>
internal sealed class LicenseEntry : BindableBase
{
	OwnerRef _owner;

	public string Label;
	public ushort Columns;
	public ushort Rows;
	public ushort Layers;
	public Vec3Store Position;
	public Coordinate2D StartBound;
	public Coordinate2D EndBound;
	public Vec3Store Origin;
	public Vec3Store Offset;
	public Vec3Store Anchor;
	public double Scale;
	public ushort Index;
	public Vec3Store Pivot;
	public Vec3Store Extent;
	public BlockInfo Left;
	public BlockInfo Right;
	public BlockInfo Top;
	public BlockInfo Bottom;
	public uint Flags;
	public BlockInfo[] Items;

	public ByteBuffer Cache = ByteBuffer.Create(0);

	public LicenseEntry()
	{
	}

	public OwnerRef Owner
	{
		get
		{
			return _owner;
		}
		set
		{
			_owner = value;
		}
	}

	/// <summary>
	/// These explicit implementations are the only route from the interface to Owner, so either
	/// path sets the same field.
	/// </summary>
	OwnerRef BindableBase.GetRootNode() { return Owner; }
	void BindableBase.SetRootNode(OwnerRef value) { Owner = value; }
}
