/*
 * Pairs a 16-bit value with a Frame2 in a struct that also carries a ChunkData handle, exposed
 * only through the ISurfaceKeyAccessor methods. Each copy holds its own handle.
 */
using System.Diagnostics;

using System.Runtime.CompilerServices;

#nullable disable
internal struct FlagHolder : ISurfaceKeyAccessor
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ChunkData handle;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public ushort Value;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public Frame2 Frame;

  [SpecialName]
  public readonly ChunkData GetHandle() => this.handle;

  [SpecialName]
  public void SetHandle(
    ChunkData a)
  {
    this.handle = a;
  }
}
