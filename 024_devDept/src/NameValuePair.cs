using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

internal struct NameValuePair : IEquatable<NameValuePair>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Name;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Value;

    /// <summary>
    /// Value holds the ToString form of the object. A null value stays null rather than becoming an
    /// empty string.
    /// </summary>
    public NameValuePair(string name, object value)
    {
        Name = name;
        Value = value == null ? null : value.ToString();
    }

    public bool Equals(NameValuePair other)
    {
        return string.Equals(Name, other.Name) && string.Equals(Value, other.Value);
    }

    public override bool Equals(object obj)
    {
        if (obj is null)
        {
            return false;
        }

        return obj is NameValuePair && Equals((NameValuePair)obj);
    }

    /// <summary>
    /// Null fields hash as 0. That matches Equals, where two null strings compare equal, so equal
    /// pairs get equal hashes.
    /// </summary>
    public override int GetHashCode()
    {
        return (Name != null ? Name.GetHashCode() : 0) * 397 ^ (Value != null ? Value.GetHashCode() : 0);
    }

    public static bool operator ==(NameValuePair left, NameValuePair right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(NameValuePair left, NameValuePair right)
    {
        return !left.Equals(right);
    }

    internal void ReleaseNativeStrings(ref NativeStringPair pair)
    {
        Marshal.FreeHGlobal(pair.NamePointer);
        Marshal.FreeHGlobal(pair.ValuePointer);
    }

    /// <summary>
    /// The strings are copied into managed memory. The native pointers still need to be released
    /// afterwards.
    /// </summary>
    internal void ReadNativeStrings(ref NativeStringPair pair)
    {
        Name = Marshal.PtrToStringAnsi(pair.NamePointer);
        Value = Marshal.PtrToStringAnsi(pair.ValuePointer);
    }

    /// <summary>
    /// Both pointers are unmanaged allocations owned by the caller. They must be freed once with
    /// ReleaseNativeStrings, and freeing them twice is not allowed.
    /// </summary>
    internal void AllocateNativeStrings(ref NativeStringPair pair)
    {
        pair.NamePointer = Marshal.StringToHGlobalAnsi(Name);
        pair.ValuePointer = Marshal.StringToHGlobalAnsi(Value);
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct NativeStringPair
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr NamePointer;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr ValuePointer;
    }
}
