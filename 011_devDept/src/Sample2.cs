#nullable disable
#nullable disable
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// This is a struct, so SetHandle changes only the copy it is called on. A copy taken from a
/// collection or a return value keeps its old handle.
/// </summary>
internal struct Sample2 : ISurfaceKeyAccessor
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ChunkData handle;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public Palette Tint;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Weight;

  /// <summary>
  /// Marked readonly so the handle can be read from a readonly instance or an in parameter without
  /// a defensive copy.
  /// </summary>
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
