/*
 * Declares two value types made only of public fields, with no methods of their own.
 * FixedGlyphBuffer groups a title string, four int sizes, three BoxedValue fields, a long
 * timestamp and a BlockHeaderType handle. Its nested CharBlock lays out 128 separate char fields
 * followed by sizing, native-width and checksum fields under a sequential layout with 4-byte
 * packing, so its field order fixes its binary shape. Every field carries
 * DebuggerBrowsable(Never), which hides it from debugger variable windows without changing how the
 * code runs.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

/// <summary>
/// Has no StructLayout attribute and declares no field of type CharBlock, so the nested type's
/// layout settings do not apply here; as a struct it is copied on assignment and when passed by
/// value, so writes to a copy leave the original unchanged.
/// </summary>
internal struct FixedGlyphBuffer
{
  /// <summary>
  /// DebuggerBrowsableState.Never only affects how debuggers display the member; reads and writes
  /// from code and reflection are unaffected.
  /// </summary>
  [DebuggerBrowsable (DebuggerBrowsableState.Never)]
  public string Title;
  [DebuggerBrowsable (DebuggerBrowsableState.Never)]
  public int Width;
  [DebuggerBrowsable (DebuggerBrowsableState.Never)]
  public int Height;
  [DebuggerBrowsable (DebuggerBrowsableState.Never)]
  public int Columns;
  [DebuggerBrowsable (DebuggerBrowsableState.Never)]
  public int Rows;
  [DebuggerBrowsable (DebuggerBrowsableState.Never)]
  public BoxedValue Payload;
  [DebuggerBrowsable (DebuggerBrowsableState.Never)]
  public BoxedValue Tag;
  [DebuggerBrowsable (DebuggerBrowsableState.Never)]
  public BoxedValue Context;
  [DebuggerBrowsable (DebuggerBrowsableState.Never)]
  public long Timestamp;
  [DebuggerBrowsable (DebuggerBrowsableState.Never)]
  public BlockHeaderType Handle;

  /// <summary>
  /// Sequential keeps fields in declaration order, CharSet.Unicode makes each char marshal as a
  /// 2-byte UTF-16 unit instead of a 1-byte ANSI one, and Pack = 4 caps field alignment at 4 bytes,
  /// so 8-byte fields may start on a 4-byte boundary.
  /// </summary>
  [StructLayout (LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 4)]
  internal struct CharBlock
  {
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph001;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph002;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph003;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph004;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph005;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph006;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph007;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph008;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph009;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph010;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph011;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph012;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph013;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph014;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph015;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph016;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph017;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph018;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph019;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph020;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph021;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph022;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph023;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph024;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph025;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph026;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph027;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph028;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph029;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph030;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph031;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph032;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph033;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph034;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph035;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph036;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph037;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph038;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph039;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph040;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph041;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph042;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph043;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph044;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph045;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph046;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph047;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph048;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph049;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph050;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph051;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph052;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph053;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph054;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph055;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph056;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph057;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph058;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph059;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph060;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph061;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph062;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph063;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph064;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph065;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph066;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph067;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph068;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph069;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph070;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph071;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph072;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph073;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph074;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph075;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph076;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph077;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph078;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph079;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph080;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph081;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph082;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph083;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph084;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph085;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph086;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph087;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph088;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph089;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph090;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph091;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph092;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph093;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph094;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph095;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph096;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph097;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph098;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph099;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph100;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph101;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph102;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph103;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph104;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph105;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph106;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph107;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph108;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph109;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph110;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph111;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph112;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph113;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph114;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph115;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph116;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph117;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph118;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph119;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph120;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph121;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph122;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph123;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph124;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph125;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph126;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph127;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public char Glyph128;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public int Width;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public int Height;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public int Stride;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public int Depth;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public nint Offset;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public nint Length;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public nint Capacity;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public long Checksum;
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public BlockHeaderType Handle;
  }
}
