/*
 * Wraps a native handle in a NativeObject2-derived object. The explicit cast from IntPtr yields
 * null for IntPtr.Zero and a new wrapper otherwise. Each getter calls its out-parameter method
 * (sra, srb, src or sre) and returns the value that method wrote.
 */
using System;
using System.Runtime.InteropServices;

[Guid("9B32F9AD-BDCC-40a6-A39D-D5C865845720")]
internal sealed partial class NativeHandle3: NativeObject2 {
  public NativeHandle3( IntPtr handle ):
    base( handle ) {
  }

  public static explicit operator NativeHandle3( IntPtr handle ) {
    return handle != IntPtr.Zero ? new NativeHandle3(handle: handle) : null;
  }

  public Guid GetFirstGuid() {
    this.sra(out Guid output);
    return output;
  }

  public Guid GetSecondGuid() {
    this.srb(out Guid output);
    return output;
  }

  public int GetCount() {
    this.src(out int output);
    return output;
  }

  public IntPtr GetSize() {
    this.sre(out IntPtr output);
    return output;
  }
}
