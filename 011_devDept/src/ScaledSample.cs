using System.Collections.Generic;

internal struct ScaledSample
{
	public uint Minimum;
	public uint Maximum;
	public double Scale;
}
