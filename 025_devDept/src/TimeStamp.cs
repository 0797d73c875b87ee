/*
 * Pairs a seconds value stored as a double with an int tick count, both internal fields.
 */
using System.Diagnostics;

internal struct TimeStamp
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal double Seconds;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal int Ticks;
}
