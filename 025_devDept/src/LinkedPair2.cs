/*
 * Pairs a SampleRecord with a NativeRecord in a sequentially laid-out class.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal sealed class LinkedPair2
{
    public SampleRecord Primary;
    public NativeRecord Secondary;
}
