using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// A stream object: its dictionary (length, filters, decode parameters) and its bytes, still
/// encoded by the filters the dictionary names.
/// </summary>
internal sealed class ByteSequenceValue : IValueProvider<IReadOnlyList<byte>>, Expression2, IEquatable<Expression2>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ValueDictionary dictionary;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly IReadOnlyList<byte> data;

    public ByteSequenceValue(ValueDictionary dictionary, IReadOnlyList<byte> data)
    {
        this.dictionary = dictionary;
        this.data = data;
    }

    public ValueDictionary GetDictionary()
    {
        return dictionary;
    }

    public IReadOnlyList<byte> GetValue()
    {
        return data;
    }

    /// <summary>
    /// Two streams are equal when their dictionaries and their bytes are.
    /// </summary>
    public bool Equals(Expression2 other)
    {
        if (ReferenceEquals(this, other))
            return true;

        return other is ByteSequenceValue stream && dictionary.Equals(stream.dictionary) && data.SequenceEqual(stream.data);
    }
}
