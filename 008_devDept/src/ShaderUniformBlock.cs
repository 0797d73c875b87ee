/*
 * Wraps another state-binding struct and adds two float switches and two float padding fields in
 * sequential layout. SetState forwards the state to the inner struct first, then maps the state's
 * yzq and yzr flags to 1.0 or 0.0. GetSlot reports the marshalled size of the whole block, padding
 * included.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct ShaderUniformBlock<T0> : IStateBinder where T0 : struct, IStateBinder
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private T0 inner;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float EnableFirst;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float EnableSecond;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private float padding0;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private float padding1;

    [SpecialName]
    public int GetSlot() { return Marshal.SizeOf<ShaderUniformBlock<T0>>(this); }

    public void SetState(SourceState state)
    {
        this.inner.__ncec1881d7f043a3efc08791a(state);
        this.EnableFirst = (state.yzq ? 1.0f : 0.0f);
        this.EnableSecond = (state.yzr ? 1.0f : 0.0f);
    }
}
