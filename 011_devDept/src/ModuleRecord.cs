/*
 * Sequential layout keeps declaration order when marshaled. SignatureCount and the Signatures
 * array are separate fields that nothing here keeps in step.
 */
using System.Runtime.InteropServices;

#nullable disable
[StructLayout(LayoutKind.Sequential)]
internal sealed class ModuleRecord
{
  public uint Kind;
  public ParamInfo[] Params;
  public uint Size;
  public uint SignatureCount;
  public SignatureBlock[] Signatures;
  public NativeHeader Header;
  public uint Offset;
  public uint Flags;
  public MaterialGroup Group;
}
