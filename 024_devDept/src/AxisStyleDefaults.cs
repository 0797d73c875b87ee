/*
 * Holds a sequentially laid out value struct with Unicode charset: three scale modes, an
 * orientation, float bounds, an offset, a digit count, an alignment and a nested style block.
 * CreateDefault supplies the starting values; default(AxisStyleDefaults) would instead leave every
 * enum and number at zero, including both bounds.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;



[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct AxisStyleDefaults
{

	/// <summary>
	/// MinimumValue and MaximumValue start at the most negative and most positive finite float,
	/// Offset at zero and Style at Block2's zero value.
	/// </summary>
	public static AxisStyleDefaults CreateDefault()
	{
		return new AxisStyleDefaults
		{
			Kind = (Orientation)21,
			PrimaryMode = (ScaleKind)3,
			SecondaryMode = (ScaleKind)3,
			TertiaryMode = (ScaleKind)3,
			MinimumValue = float.MinValue,
			MaximumValue = float.MaxValue,
			Offset = 0f,
			Digits = 16,
			Alignment = (ColorSpace2)1,
			Style = default(Block2)
		};
	}



	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Orientation Kind;


	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ScaleKind PrimaryMode;


	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ScaleKind SecondaryMode;


	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ScaleKind TertiaryMode;


	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Offset;


	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Digits;


	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorSpace2 Alignment;


	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Block2 Style;


	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float MinimumValue;


	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float MaximumValue;
}
