/*
 * Holds a 32-bit version and 16-bit major, minor and build parts, which nothing here keeps
 * consistent with each other. A ChunkData handle is exposed through ISurfaceKeyAccessor and shared
 * by all references to the instance.
 */
using System;

using System.Runtime.CompilerServices;

#nullable disable
internal sealed class VersionBlock : ISurfaceKeyAccessor
{
  private ChunkData handle;
  public uint Version;
  public ushort Major;
  public ushort Minor;
  public ushort Build;

  [SpecialName]
  public ChunkData GetHandle()
  {
    return this.handle;
  }

  [SpecialName]
  public void SetHandle(
    ChunkData a)
  {
    this.handle = a;
  }
}
