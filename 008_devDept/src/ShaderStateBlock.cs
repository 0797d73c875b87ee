/*
 * Replaces itself wholesale with the state's StateBlock, and GetSlot reports its marshalled byte
 * size.
 */
using System.Runtime.InteropServices;

internal struct ShaderStateBlock : IStateBinder
{
    public int GetSlot()
    {
        return Marshal.SizeOf<ShaderStateBlock>(this);
    }

    public void SetState(SourceState a)
    {
        this = a.StateBlock;
    }
}
