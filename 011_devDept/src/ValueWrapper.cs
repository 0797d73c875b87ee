/*
 * Pairs a Palette with an index in a struct that also carries a ChunkData handle, exposed only
 * through the ISurfaceKeyAccessor methods. Because it is a struct, each copy holds its own handle.
 */
using System;
using System.Diagnostics;

using System.Runtime.CompilerServices;

#nullable disable
internal struct ValueWrapper : 
  ISurfaceKeyAccessor
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ChunkData handle;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public Palette Palette;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Index;

  /// <summary>
  /// Readonly lets this run on readonly instances without a defensive copy.
  /// </summary>
  [SpecialName]
  public readonly ChunkData GetHandle() => this.handle;

  [SpecialName]
  public void SetHandle(
    ChunkData a)
  {
    this.handle = a;
  }
}
