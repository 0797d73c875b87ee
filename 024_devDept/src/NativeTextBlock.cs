/*
 * Holds a text block's managed fields and copies them to and from a sequential-layout struct for
 * native calls. WriteToNative copies the string into a newly allocated ANSI buffer in unmanaged
 * memory, and FreeNative releases that buffer. Each WriteToNative should therefore be matched by
 * one FreeNative once the native side is done with the data. ReadFromNative copies the fields back
 * and reads the text as a null-terminated ANSI string.
 */
using System.Runtime.InteropServices;

internal struct NativeTextBlock
{
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  public string Text;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  public int Size;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  public int Alignment;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  public TextMatrixValue TextMatrix;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  public FontDescriptorValue FontDescriptor;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  public ColorValue FillColor;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  public ColorValue StrokeColor;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  public int Style;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  public LineStyleValue LineStyle;

  /// <summary>
  /// TextPointer is not cleared here, so the same data must not be freed a second time or read
  /// afterwards.
  /// </summary>
  internal void FreeNative(ref NativeTextBlock.NativeTextData data)
  {
    Marshal.FreeHGlobal(data.TextPointer);
  }

  internal void ReadFromNative(ref NativeTextBlock.NativeTextData data)
  {
    // A zero pointer gives null Text; otherwise reading stops at the first null byte.
    this.Text = Marshal.PtrToStringAnsi(data.TextPointer);
    this.Size = data.Size;
    this.Alignment = data.Alignment;
    this.TextMatrix = data.TextMatrix;
    this.FontDescriptor = data.FontDescriptor;
    this.FillColor = data.FillColor;
    this.StrokeColor = data.StrokeColor;
    this.Style = data.Style;
    this.LineStyle = data.LineStyle;
  }

  internal void WriteToNative(ref NativeTextBlock.NativeTextData data)
  {
    // Each call allocates a fresh buffer, and a null Text gives a zero pointer. Writing again
    // without FreeNative loses the earlier buffer. Characters the ANSI code page cannot hold are
    // replaced during conversion.
    data.TextPointer = Marshal.StringToHGlobalAnsi(this.Text);
    data.Size = this.Size;
    data.Alignment = this.Alignment;
    data.TextMatrix = this.TextMatrix;
    data.FontDescriptor = this.FontDescriptor;
    data.FillColor = this.FillColor;
    data.StrokeColor = this.StrokeColor;
    data.Style = this.Style;
    data.LineStyle = this.LineStyle;
  }

  /// <summary>
  /// LayoutKind.Sequential lays out the fields in declaration order, so that order must match the
  /// native side. CharSet.Unicode does not change TextPointer, which points at ANSI bytes.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  internal struct NativeTextData
  {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public nint TextPointer;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Size;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Alignment;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public TextMatrixValue TextMatrix;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FontDescriptorValue FontDescriptor;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public ColorValue FillColor;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public ColorValue StrokeColor;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Style;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public LineStyleValue LineStyle;
  }
}
