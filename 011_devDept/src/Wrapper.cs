#nullable disable
#nullable disable
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal sealed class Wrapper : ISurfaceKeyAccessor
{
  private ChunkData handle;

  public ChunkData GetHandle() => this.handle;

  public void SetHandle(
    ChunkData a)
  {
    this.handle = a;
  }
}
