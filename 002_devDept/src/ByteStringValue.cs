using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A hexadecimal string object of a PDF file (&lt;48 65&gt;): the hex digits as written, the bytes
/// they stand for, and those bytes read as one-byte characters. An odd last digit is padded with 0.
/// </summary>
internal sealed class ByteStringValue : IEquatableLookup<string>, IValueProvider<string>, Expression2, IEquatable<Expression2>
{
    readonly string hex;
    readonly byte[] bytes;
    readonly string text;

    public ByteStringValue(IReadOnlyList<char> digits)
    {
        if (digits == null) throw new ArgumentNullException(nameof(digits));
        hex = new string(digits.ToArray());
        bytes = new byte[(digits.Count + 1) / 2];
        for (int i = 0; i < digits.Count; i += 2)
        {
            int high = HexValue(digits[i]);
            int low = i + 1 < digits.Count ? HexValue(digits[i + 1]) : 0;
            bytes[i / 2] = (byte)(high * 16 + low);
        }

        text = new string(bytes.Select(b => (char)b).ToArray());
    }

    static int HexValue(char c)
    {
        if (c >= '0' && c <= '9') return c - '0';
        if (c >= 'a' && c <= 'f') return c - 'a' + 10;
        if (c >= 'A' && c <= 'F') return c - 'A' + 10;
        throw new FormatException("'" + c + "' is not a hexadecimal digit.");
    }

    /// <summary>The bytes read as one-byte characters.</summary>
    public string GetItem() => text;

    /// <summary>The bytes read as one-byte characters, as the readers that name it a value ask for it.</summary>
    public string GetValue() => text;

    /// <summary>The hex digits as written.</summary>
    public string GetText() => hex;

    public IReadOnlyList<byte> GetBytes() => bytes;

    /// <summary>
    /// The bytes read as one big-endian number: &lt;01 00&gt; is 256.
    /// </summary>
    public static int ToInteger(ByteStringValue value)
    {
        int result = 0;
        foreach (byte b in value.GetBytes())
        {
            result = (result << 8) | b;
        }

        return result;
    }

    public bool Equals(Expression2 other) => other is ByteStringValue value && value.GetItem() == GetItem();

    public override string ToString() => "<" + hex + ">";
}
