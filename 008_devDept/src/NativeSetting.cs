/*
 * Copies a native setting record into managed form. ReadFromNative builds a fresh ProxyWrapper
 * loaded from the native proxy data and copies Size and Identifier. ReleaseNative frees the native
 * record's proxy data and leaves this managed copy untouched.
 */
using System.Diagnostics;

internal struct NativeSetting
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ProxyWrapper Value;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Size;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public System.Guid Identifier;

    internal void ReleaseNative(ref NativeSettingData value) => value.ReleaseNative();

    internal void ReadFromNative(ref NativeSettingData value)
    {
      // A new wrapper is created on every read, so a wrapper from an earlier read is neither
      // reused nor overwritten.
      this.Value = new ProxyWrapper();
      this.Value.Load(ref value.Value);
      this.Size = value.Size;
      this.Identifier = value.Identifier;
    }

    internal struct NativeSettingData
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ProxyWrapper.ProxyWrapperData Value;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int Size;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public System.Guid Identifier;

      internal void ReleaseNative() => this.Value.Release();
    }
}
