/// <summary>
/// Submit replaces the whole value with reader.smn; GetPriority returns its marshaled size.
/// </summary>
internal struct ValueSnapshot : ICommandSink
{
	[System.Runtime.CompilerServices.SpecialName]
	public int GetPriority()
	{
		return System.Runtime.InteropServices.Marshal.SizeOf<ValueSnapshot>(this);
	}

	public void Submit(BlockReader reader)
	{
		this = reader.smn;
	}
}
