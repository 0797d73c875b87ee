/*
 * Sequential-layout holder for a flag word, a pre-created tagged checksum, a field layout and a
 * label.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal sealed class ChunkItem
{
    public ushort flags;
    public TaggedValue checksum = new TaggedValue();
    public FieldLayout info;
    public string label;

    public ChunkItem()
    {
    }
}
