using System.Collections.Generic;

internal struct UlongPair
{
	public ulong FirstId;
	public ulong SecondId;
}
