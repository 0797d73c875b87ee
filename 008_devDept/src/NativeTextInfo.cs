/*
 * Converts a text run record between a managed form holding a string and a native layout holding
 * an ANSI string pointer. WriteToNative allocates that pointer and copies every other field
 * unchanged. ReadFromNative turns the pointer back into a string. ReleaseNative frees the pointer
 * through FreeText once the native record is no longer needed.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct NativeTextInfo
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Text;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Length;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public TextFormat Format;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IntPtr Reserved;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Baseline;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Advance;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Kerning;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Flags;

    internal void ReleaseNative(ref NativeTextInfoData value) => value.FreeText();

    internal void ReadFromNative(ref NativeTextInfoData value)
    {
      // A zero pointer reads as a null Text rather than an empty string, matching WriteToNative,
      // which writes zero for null Text.
      this.Text = value.TextPointer == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(value.TextPointer);
      this.Index = value.Index;
      this.Length = value.Length;
      this.Format = value.Format;
      this.Reserved = value.Reserved;
      this.Baseline = value.Baseline;
      this.Advance = value.Advance;
      this.Kerning = value.Kerning;
      this.Flags = value.Flags;
    }

    internal void WriteToNative(ref NativeTextInfoData value)
    {
      // Each call allocates new unmanaged memory for non-null Text, and the caller owns it. The
      // record must later go to ReleaseNative, or the memory stays allocated.
      value.TextPointer = this.Text == null ? IntPtr.Zero : StringMarshaller.ToAnsiPointer(this.Text);
      value.Index = this.Index;
      value.Length = this.Length;
      value.Format = this.Format;
      value.Reserved = this.Reserved;
      value.Baseline = this.Baseline;
      value.Advance = this.Advance;
      value.Kerning = this.Kerning;
      value.Flags = this.Flags;
    }

    internal struct NativeTextInfoData
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IntPtr TextPointer;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int Index;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int Length;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public TextFormat Format;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IntPtr Reserved;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int Baseline;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int Advance;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int Kerning;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int Flags;

      internal void FreeText()
      {
        // A zero pointer, as written for null Text, is skipped; any other pointer is released with
        // Marshal.FreeHGlobal.
        if (!(this.TextPointer != IntPtr.Zero))
          return;
        Marshal.FreeHGlobal(this.TextPointer);
      }
    }
}
