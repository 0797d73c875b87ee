using System;
using System.Runtime.InteropServices;

/// <summary>
/// Start of Object
/// spec 25.3.2 (2007+)
/// to describe obj data size for r2007+ dwg
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct TextBlockData
{
	/// <summary>
	/// Sequential layout makes field order the native memory order, so fields must not be
	/// reordered, added or removed without matching the native side.
	/// </summary>
	public int Code;
	/// <summary>
	/// B
	/// </summary>
	public UInt32 Flags;
	/// <summary>
	/// RLL
	/// </summary>
	public UInt64 Handle;
	/// <summary>
	/// RL
	/// </summary>
	public UInt32 Width;
	/// <summary>
	/// RL
	/// </summary>
	public UInt32 Height;
	/// <summary>
	/// RL
	/// </summary>
	public UInt32 Length;
	/// <summary>
	/// BL
	/// </summary>
	public UInt32 Margin;
	/// <summary>
	/// H
	/// </summary>
	public Frame2 Font;
	/// <summary>
	/// Marshalled as an inline array of exactly 8 chars; a managed array of another length will not
	/// match the native size.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
	public char[] Text;
	/// <summary>
	/// b
	/// </summary>
	public UInt32 LineCount;
	/// <summary>
	/// BS
	/// </summary>
	public UInt32 Indent;
	/// <summary>
	/// BS
	/// </summary>
	public UInt32 Spacing;
	/// <summary>
	/// RL
	/// </summary>
	public UInt32 Offset;
	/// <summary>
	/// RL
	/// </summary>
	public UInt32 Padding;
}
