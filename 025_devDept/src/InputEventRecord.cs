/*
 * Records one input event as public fields: a MeshBlock source, a timestamp, two characters,
 * flags, a key code and an extra value.
 */
using System.Diagnostics;

internal struct InputEventRecord
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public MeshBlock Source;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Timestamp;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public char KeyChar;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Flags;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public char ShiftChar;
  /// <summary>
  /// KeyCode is a ushort, so it ranges from 0 to 65535.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public ushort KeyCode;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Extra;
}
