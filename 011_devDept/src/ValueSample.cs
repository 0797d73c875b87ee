#nullable disable
#nullable disable
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// This is a value type, so SetHandle has the same copy-only effect as in Sample2.
/// </summary>
internal struct ValueSample : ISurfaceKeyAccessor
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ChunkData handle;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public Palette Tint;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Count;

  public readonly ChunkData GetHandle()
  {
    return this.handle;
  }

  public void SetHandle(
    ChunkData a)
  {
    this.handle = a;
  }
}
