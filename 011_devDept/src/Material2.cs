/*
 * Record of material data: codes, counters, index, vertex and face arrays, a tint, a keyframe and
 * text, with its ChannelData key behind GetKey and SetKey.
 */
using System;

internal sealed class Material2 : ICurveKeyAccessor
{
	private ChannelData key;

	public Gradient Shading;

	public char Code;

	public char Variant;

	public ushort Revision;

	public uint Checksum;

	public uint[] Indices;

	public string Title;

	public string Description;

	public char Prefix;

	public char Suffix;

	public Vector33 Tint;

	public uint Rank;

	public char Key;

	public uint Tier;

	public NativeHeader2[] Vertices;

	public uint Version;

	public FaceRecord[] Faces;

	public char Mode;

	/// <summary>
	/// Base is typed Material2, so one material can refer to another; like every field here, it
	/// stays at its default until assigned.
	/// </summary>
	public Material2 Base;

	public uint Level;

	public Frame2 Keyframe;

	public char Flag;

	public ChannelData GetKey()
	{
		return key;
	}

	public void SetKey(ChannelData value)
	{
		key = value;
	}

	public Material2()
	{
	}
}
