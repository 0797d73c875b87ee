/*
 * Immutable pair of doubles, with a Default of (800, -1000), that converts to a GlyphOutline in
 * two ways. ScaleHalfWith(value) gives (value / 2, First()), so Default.ScaleHalfWith(10) gives
 * (5, 800). WithZeroFirst() gives (0, Second()), so Default.WithZeroFirst() gives (0, -1000).
 */
using System.Diagnostics;

internal struct DoublePair {
  [DebuggerBrowsable( DebuggerBrowsableState.Never )]
  private readonly double first;

  [DebuggerBrowsable( DebuggerBrowsableState.Never )]
  private readonly double second;

  public DoublePair( double first, double second ) {
    this.first = first;
    this.second = second;
  }

  [DebuggerBrowsable( DebuggerBrowsableState.Never )]
  public static readonly DoublePair Default = new(first: 800, second: -1000);

  public readonly double First() {
    return this.first;
  }

  public readonly double Second() {
    return this.second;
  }

  public GlyphOutline ScaleHalfWith( double value ) {
    return new GlyphOutline(value / 2, this.First());
  }

  public GlyphOutline WithZeroFirst() {
    return new GlyphOutline(0, this.Second());
  }

  public override string ToString() {
    return string.Format(StringTable.lha(873956575), (object) this.First(), (object) this.Second());
  }
}
