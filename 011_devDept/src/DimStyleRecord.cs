/*
 * Groups a large set of style settings as public mutable fields on a sealed class, together with a
 * private ChunkData handle exposed through ISurfaceKeyAccessor. Because it is a class, every
 * reference to one record sees the same fields and handle.
 */
using System;

using System.Runtime.CompilerServices;

#nullable disable
internal sealed class DimStyleRecord : ISurfaceKeyAccessor
{
  private ChunkData handle;
  public ushort Index;
  public string Title;
  public string Description;
  public char IsDefault;
  public string Prefix;
  public uint ParentId;
  public ushort Version;
  public ushort Units;
  public char Flag1;
  public char Flag2;
  public Frame2 Frame;
  public double Scale;
  public string Suffix;
  public uint Color;
  public double TextHeight;
  public uint TextColor;
  public Frame2 ArrowFrame1;
  public Frame2 ArrowFrame2;
  public double ArrowSize;
  public double ExtensionOffset;
  public Frame2 LineFrame;
  public uint LineColor;
  public ushort LineWeight;
  public Frame2 ExtFrame1;
  public Frame2 ExtFrame2;
  public uint ExtColor;
  public Frame2 TextFrame;
  public double TextGap;
  public double CenterMark;
  public double ExtensionLength;
  public Frame2 ToleranceFrame;
  public double ToleranceScale;
  public string UpperTolerance;
  public string LowerTolerance;
  public double Rounding;
  public ushort Precision;
  public ushort AngularPrecision;
  public string AltPrefix;
  public string AltSuffix;
  public double AltScale;
  /// <summary>
  /// Values stays null until something assigns it, and no length is fixed or checked here.
  /// </summary>
  public double[] Values;
  public uint FitOptions;
  public char Option1;
  public char Option2;
  public char Option3;
  public char Option4;
  public char Option5;
  public char Option6;
  public char Option7;
  public char Option8;
  public char Option9;
  public uint Alignment;
  /// <summary>
  /// Each of the seven TextStyle2 fields gets a fresh instance at construction, so unlike the
  /// string fields they do not start out null.
  /// </summary>
  public TextStyle2 TextStyle1 = new TextStyle2();
  public TextStyle2 TextStyle2 = new TextStyle2();
  public TextStyle2 TextStyle3 = new TextStyle2();
  public TextStyle2 TextStyle4 = new TextStyle2();
  public TextStyle2 TextStyle5 = new TextStyle2();
  public TextStyle2 TextStyle6 = new TextStyle2();
  public TextStyle2 TextStyle7 = new TextStyle2();

  [SpecialName]
  public ChunkData GetHandle() => this.handle;

  /// <summary>
  /// Since this is a class, setting the handle changes what GetHandle returns through every
  /// reference to the same record.
  /// </summary>
  [SpecialName]
  public void SetHandle(
    ChunkData a)
  {
    this.handle = a;
  }
}
