/*
 * Sequential layout keeps these header fields in declaration order when the class is marshaled.
 */
using System.Runtime.InteropServices;

#nullable disable
[StructLayout(LayoutKind.Sequential)]
internal sealed class HeaderRecord2
{
  public string Title;
  public uint Size;
  public NativeHeader Header;
  public uint EntryCount;
  public uint Flags;
  public MaterialGroup Group;
}
