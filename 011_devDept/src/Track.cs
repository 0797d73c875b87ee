/*
 * Bundles a NamePair, MaterialGroup, ShaderBundle and Frame2, with no behaviour of its own.
 */
using System.Runtime.CompilerServices;

internal sealed class Track
{
	public NamePair Primary;

	public MaterialGroup Secondary;

	public ShaderBundle Playback;

	public Frame2 Frame;
}
