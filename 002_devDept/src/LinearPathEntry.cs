/*
 * Pairs an Eyeshot LinearPath with a list of indices and a closed flag. ToString reports the
 * vertex count, the index count and the flag, so it needs both Path and Indices to be set; a
 * default instance has neither.
 */
using System.Collections.Generic;

internal struct LinearPathEntry
{
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  public List<int> Indices;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  public devDept.Eyeshot.Entities.LinearPath Path;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  public bool IsClosed;

  public override string ToString()
  {
    return string.Format(StringTable.plg(-908593546), new object[] { Path.Vertices.Length, StringTable.plg(-908593586), Indices.Count, StringTable.plg(-908593473), IsClosed });
  }
}
