/*
 * Plain data holder with public fields; only LeftBuffer and RightBuffer are allocated on
 * construction, and the other reference fields start null.
 */
using System;
using devDept.Eyeshot;
using devDept.Geometry;

internal sealed class ParseState
{
	public SymbolEntry Header;
	public Frame2 Footer;
	public double Weight;
	public ushort Flags;
	public TextStyle2 LeftBuffer = new TextStyle2();
	public TextStyle2 RightBuffer = new TextStyle2();
	public char Marker;
	public uint Checksum;
	public ScriptToken[] Sections;
	public uint StartOffset;
	public uint EndOffset;
	public string Label;

	public ParseState()
	{
	}
}
