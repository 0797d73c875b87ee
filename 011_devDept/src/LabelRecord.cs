#nullable disable
#nullable disable
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal sealed class LabelRecord : ISurfaceKeyAccessor
{
  private ChunkData handle;
  public ushort Index;
  public string Text;
  public double OffsetX;
  public double OffsetY;
  public char Prefix;

  public ChunkData GetHandle() => this.handle;

  public void SetHandle(
    ChunkData a)
  {
    this.handle = a;
  }
}
