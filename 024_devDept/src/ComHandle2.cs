/*
 * Wraps a native handle in a COM object class: Refresh delegates to RefreshCore, and the explicit
 * conversion from IntPtr returns null for a zero handle instead of a wrapper.
 */
using System;
using System.Runtime.InteropServices;

#nullable disable
[Guid("dbf2e947-8e6c-4254-9eee-7738f71386c9")]
internal sealed partial class ComHandle2 : ComObjectBase, IRefreshable, IHandleProvider, IDisposableChain, IDisposable
  {
    public ComHandle2(IntPtr handle)
      : base(handle)
    {
    }

    public void Refresh() => this.RefreshCore();

    public static explicit operator ComHandle2(IntPtr handle)
    {
      // A zero handle maps to null, so callers must check the result before use.
      if (handle != IntPtr.Zero)
        return new ComHandle2(handle);
      return (ComHandle2) null;
    }
  }
