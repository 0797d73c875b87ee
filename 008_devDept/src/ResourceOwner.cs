/*
 * Wraps a 32-bit status code as a value type, treating negative values as failures and zero or
 * positive values as success. Conversions to and from int and uint keep the same bits, and
 * equality and hashing use the raw value. ThrowIfFailed turns a failing code into an
 * InvalidStateException, and FromException and FromWin32 build codes from other error forms.
 * Static fields hold two success constants and a set of ErrorDescriptor entries that pair a code
 * with a symbolic name and two messages.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;

internal struct ResourceOwner : IEquatable<ResourceOwner>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int value;

    public ResourceOwner(int hresult)
    {
        value = hresult;
    }

    public ResourceOwner(uint hresult)
    {
        // In an unchecked context the cast keeps the bits, so uint 0x80004005 becomes -2147467259
        // and reports as a failure.
        value = (int)hresult;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly ResourceOwner OkResult = new ResourceOwner(0);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly ResourceOwner FalseResult = new ResourceOwner(1);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly ErrorDescriptor Abort = new ErrorDescriptor((ResourceOwner)(-2147467260), "E_FAIL", "Unspecified error", "A catastrophic failure", null);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly ErrorDescriptor AccessDenied = new ErrorDescriptor((ResourceOwner)(-2147024891), "E_ACCESSDENIED", "General access denied error", "Access is denied", null);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly ErrorDescriptor Fail = new ErrorDescriptor((ResourceOwner)(-2147467259), "E_ABORT", "Operation aborted", "Operation abort", null);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly ErrorDescriptor InvalidHandle = new ErrorDescriptor((ResourceOwner)(-2147024890), "E_HANDLE", "Invalid handle", "A handle that is not valid", null);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly ErrorDescriptor InvalidArgument = new ErrorDescriptor((ResourceOwner)(-2147024809), "E_INVALIDARG", "Invalid arguments", "One or more arguments are not valid", null);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly ErrorDescriptor NoInterface = new ErrorDescriptor((ResourceOwner)(-2147467262), "E_NOINTERFACE", "No such interface supported", "No such interface supported", null);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly ErrorDescriptor NotImplemented = new ErrorDescriptor((ResourceOwner)(-2147467263), "E_NOTIMPL", "Not implemented", "Not implemented", null);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly ErrorDescriptor OutOfMemory = new ErrorDescriptor((ResourceOwner)(-2147024882), "E_OUTOFMEMORY", "Ran out of memory", "A general memory allocation failure", null);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly ErrorDescriptor Pointer = new ErrorDescriptor((ResourceOwner)(-2147467261), "E_POINTER", "Invalid pointer", "A pointer not valid", null);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly ErrorDescriptor Unexpected = new ErrorDescriptor((ResourceOwner)(-2147418113), "E_UNEXPECTED", "Catastrophic failure", "Unexpected failure", null);

    /// <summary>
    /// Pending and Timeout use the positive codes 128 and 258, so IsSuccess is true for them and
    /// ThrowIfFailed does not throw on them.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly ErrorDescriptor Pending = new ErrorDescriptor((ResourceOwner)128, "E_CON_NOWRITE", "No channel is allowing write into it", "Write  unexpected", null);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly ErrorDescriptor Timeout = new ErrorDescriptor((ResourceOwner)258, "E_CON_NOREAD", "No channel is allowing read from it", "Read  unexpected", null);

    public int GetValue()
    {
        return value;
    }

    public bool IsSuccess()
    {
        // IsSuccess and IsFailure are exact complements on the sign bit.
        return GetValue() >= 0;
    }

    public bool IsFailure()
    {
        return GetValue() < 0;
    }

    public static explicit operator int(ResourceOwner result)
    {
        return result.GetValue();
    }

    public static explicit operator uint(ResourceOwner result)
    {
        // Reinterprets the bits, so -2147024891 becomes 0x80070005.
        return (uint)result.GetValue();
    }

    public static implicit operator ResourceOwner(int hresult)
    {
        return new ResourceOwner(hresult);
    }

    public static implicit operator ResourceOwner(uint hresult)
    {
        return new ResourceOwner(hresult);
    }

    public bool Equals(ResourceOwner other)
    {
        return GetValue() == other.GetValue();
    }

    public override bool Equals(object obj)
    {
        if (!(obj is ResourceOwner))
        {
            return false;
        }
        return Equals((ResourceOwner)obj);
    }

    public override int GetHashCode()
    {
        // Using the raw value as the hash keeps it consistent with Equals and the == operator.
        return GetValue();
    }

    public static bool operator ==(ResourceOwner left, ResourceOwner right)
    {
        return left.GetValue() == right.GetValue();
    }

    public static bool operator !=(ResourceOwner left, ResourceOwner right)
    {
        return left.GetValue() != right.GetValue();
    }

    public override string ToString()
    {
        // X8 prints the two's-complement bits of negative values, e.g. -2147467259 prints as
        // 0x80004005.
        return string.Format(CultureInfo.InvariantCulture, "0x{0:X8}", value);
    }

    public void ThrowIfFailed()
    {
        // Only negative codes throw; the exception receives this value.
        if (value < 0) {
            throw new InvalidStateException(this);
        }
    }

    public static ResourceOwner FromException(Exception exception)
    {
        // Marshal.GetHRForException supplies the HRESULT associated with the exception.
        return new ResourceOwner(Marshal.GetHRForException(exception));
    }

    public static ResourceOwner FromWin32(int error)
    {
        // Zero and negative errors pass through unchanged; a positive error keeps its low 16 bits,
        // gets 0x70000 and the high bit added, e.g. error 5 becomes 0x80070005, the same code as
        // AccessDenied.
        return (ResourceOwner)((error <= 0) ? error : unchecked((int)(((long)error & 65535L) | 458752L | 2147483648L)));
    }
}
