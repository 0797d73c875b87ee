using System;
using System.Globalization;
using System.Runtime.InteropServices;

/// <summary>
/// A 32-bit COM result code. Only the sign bit decides failure, so positive codes such as True
/// (S_FALSE) count as success. The public static ErrorInfo fields are picked up by ErrorInfo once
/// this type is registered with it.
/// </summary>
internal struct ComInterface2 : IEquatable<ComInterface2>
{
    private readonly int code;

    public ComInterface2(int code)
    {
        this.code = code;
    }

    public ComInterface2(uint code)
    {
        this.code = unchecked((int)code);
    }

    public static readonly ComInterface2 Ok = new ComInterface2(0);

    public static readonly ComInterface2 Success = Ok;

    /// <summary>
    /// S_FALSE, the "no" answer of a query that succeeded.
    /// </summary>
    public static readonly ComInterface2 True = new ComInterface2(1);

    public static readonly ErrorInfo NoInterface = new ErrorInfo(new ComInterface2(-2147467262), "General", "E_NOINTERFACE", "No such interface supported", null);

    public int aitm()
    {
        return code;
    }

    public int GetCode()
    {
        return code;
    }

    public int ToHResult()
    {
        return code;
    }

    public bool IsFailure()
    {
        return code < 0;
    }

    public void CheckError()
    {
        if (code < 0)
        {
            throw new CodedException(this);
        }
    }

    public void aitp()
    {
        CheckError();
    }

    /// <summary>
    /// A positive Win32 error keeps its low 16 bits under FACILITY_WIN32 with the failure bit set
    /// (error 5 becomes 0x80070005); zero and negative values pass through.
    /// </summary>
    public static ComInterface2 FromWin32(int error)
    {
        return new ComInterface2(error <= 0 ? error : unchecked((int)(((uint)error & 0xFFFFu) | 0x80070000u)));
    }

    public static explicit operator ComInterface2(int code)
    {
        return new ComInterface2(code);
    }

    public static explicit operator int(ComInterface2 result)
    {
        return result.code;
    }

    public bool Equals(ComInterface2 other)
    {
        return code == other.code;
    }

    public override bool Equals(object obj)
    {
        return obj is ComInterface2 other && Equals(other);
    }

    public override int GetHashCode()
    {
        return code;
    }

    public static bool operator ==(ComInterface2 left, ComInterface2 right)
    {
        return left.code == right.code;
    }

    public static bool operator !=(ComInterface2 left, ComInterface2 right)
    {
        return left.code != right.code;
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "HRESULT: [0x{0:X}]", code);
    }
}
