/*
 * A state-binding struct holding four uo columns, a ViewState2 and a bounds vector. SetState
 * copies the state's yzm entries 0 to 3 into the columns, lets Transform fill itself from the same
 * state, and copies yzz into Bounds. GetSlot returns the struct's marshalled size.
 */
using devDept.Graphics;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal struct TransformBlock : IStateBinder
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uo Column0;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uo Column1;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uo Column2;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uo Column3;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ViewState2 Transform;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector4 Bounds;

	[SpecialName]
	public int GetSlot()
	{
		return Marshal.SizeOf<TransformBlock>(this);
	}

	public void SetState(SourceState shaderParameters)
	{
		Column0 = shaderParameters.yzm[0];
		Column1 = shaderParameters.yzm[1];
		Column2 = shaderParameters.yzm[2];
		Column3 = shaderParameters.yzm[3];
		Transform.__ncec1881d7f043a3efc08791a(shaderParameters);
		Bounds = shaderParameters.yzz;
	}
}
