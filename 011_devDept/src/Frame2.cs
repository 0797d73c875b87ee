/*
 * Holds a stamp, ticks and a TaggedValue; every new Frame2 gets its own Buffer.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal sealed class Frame2
{
	public FrameStamp Stamp;

	public TaggedValue Buffer = new TaggedValue();

	public long Ticks;
}
