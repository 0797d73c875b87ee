/*
 * Holds mutable render settings for an item, and defines a string expression that can turn itself
 * into bytes. RenderOptions2 is a set of get/set pairs with no checks, and every field except
 * flags starts at its type's default. StringItem wraps a non-null string with an encoding hint
 * that picks how GetBytes encodes the text and that also counts in equality.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;



/// <summary>
/// Setters store values exactly as given, so negative sizes, a zero scale or a null owner or label
/// are kept without complaint.
/// </summary>
internal sealed class RenderOptions2
{
    private ItemRecord2 owner;

    private int width;

    private int height;

    private int depth;

    private decimal scale;

    private int left;

    private int top;

    private string label;

    /// <summary>
    /// Unlike the other fields, flags starts nonzero, so a new instance does not have all flag bits
    /// cleared.
    /// </summary>
    private int flags = 8720;

    public RenderOptions2()
    {
    }

    public ItemRecord2 GetOwner()
    {
        return owner;
    }

    public void SetOwner(ItemRecord2 value)
    {
        owner = value;
    }

    public int GetWidth()
    {
        return width;
    }

    public void SetWidth(int value)
    {
        width = value;
    }

    public int GetHeight()
    {
        return height;
    }

    public void SetHeight(int value)
    {
        height = value;
    }

    public int GetDepth()
    {
        return depth;
    }

    public void SetDepth(int value)
    {
        depth = value;
    }

    public int GetFlags()
    {
        return flags;
    }

    public void SetFlags(int value)
    {
        flags = value;
    }

    public decimal GetScale()
    {
        return scale;
    }

    public void SetScale(decimal value)
    {
        scale = value;
    }

    public int GetLeft()
    {
        return left;
    }

    public void SetLeft(int value)
    {
        left = value;
    }

    public int GetTop()
    {
        return top;
    }

    public void SetTop(int value)
    {
        top = value;
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }
}

internal sealed partial class StringItem : IValueProvider<string>, Expression2, System.IEquatable<Expression2>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly string value;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly StringItem.EncodingHint encoding;

    /// <summary>
    /// A null value is rejected here, so later members can rely on a non-null string; an omitted
    /// hint becomes default(EncodingHint).
    /// </summary>
    public StringItem(string value, StringItem.EncodingHint encodingHint = default(StringItem.EncodingHint))
    {
        this.value = value ?? throw new System.ArgumentNullException(ResourceStrings.GetString(984677383));
        encoding = encodingHint;
    }

    public string GetValue()
    {
        return value;
    }

    public StringItem.EncodingHint GetEncoding()
    {
        return encoding;
    }

    /// <summary>
    /// Unicode gives little-endian UTF-16 with no byte order mark. BigEndianUnicode puts the FE FF
    /// byte order mark first, so "A" yields 254, 255, 0, 65. Any other hint goes to ByteEncoder.
    /// </summary>
    public byte[] GetBytes()
    {
        var encodingHint = GetEncoding();
        if (encodingHint == StringItem.EncodingHint.Unicode)
        {
            return System.Text.Encoding.Unicode.GetBytes(GetValue());
        }

        if (encodingHint == StringItem.EncodingHint.BigEndianUnicode)
        {
            var str = System.Text.Encoding.BigEndianUnicode.GetBytes(GetValue());
            var encodedString = new byte[str.Length + 2];
            encodedString[0] = 254;
            encodedString[1] = 255;
            System.Array.Copy(str, 0, encodedString, 2, str.Length);
            return encodedString;
        }

        return ByteEncoder.GetBytes(GetValue());
    }

    /// <summary>
    /// A match needs the same hint and ordinally equal text, so identical text with different hints
    /// is unequal; a null or non-StringItem argument gives false.
    /// </summary>
    public bool Equals(Expression2 other)
    {
        if ((object)this == other)
        {
            return true;
        }

        return other is StringItem && GetEncoding().Equals(((StringItem)other).GetEncoding()) && GetValue().Equals(((StringItem)other).GetValue());
    }

    /// <summary>
    /// The value goes between two resource strings without escaping.
    /// </summary>
    public override string ToString()
    {
        return ResourceStrings.GetString(984722778) + GetValue() + ResourceStrings.GetString(984722770);
    }
}



