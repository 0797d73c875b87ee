/*
 * Pairs two Vector33 values, Home and Away, with a key reached through GetKey and SetKey.
 */
using System.Runtime.CompilerServices;

internal sealed class ScoreRecord : ICurveKeyAccessor
{
	private ChannelData key;

	public Vector33 Home;

	public Vector33 Away;

	[SpecialName]
	public ChannelData GetKey()
	{
		return key;
	}

	[SpecialName]
	public void SetKey(ChannelData value)
	{
		key = value;
	}
}
