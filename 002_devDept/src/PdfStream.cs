using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A stream object of a PDF file: its dictionary and its bytes as stored (still encoded by the
/// dictionary's filters).
/// </summary>
internal sealed class PdfStream : IEquatableLookup<IReadOnlyList<byte>>, Expression2, IEquatable<Expression2>
{
    readonly PdfDictionary dictionary;
    readonly IReadOnlyList<byte> data;

    public PdfStream(PdfDictionary dictionary, IReadOnlyList<byte> data)
    {
        this.dictionary = dictionary ?? throw new ArgumentNullException(nameof(dictionary));
        this.data = data ?? throw new ArgumentNullException(nameof(data));
    }

    public PdfDictionary GetDictionary() => dictionary;

    public IReadOnlyList<byte> GetItem() => data;

    public bool Equals(Expression2 other) =>
        other is PdfStream stream && stream.GetDictionary().Equals(GetDictionary()) && stream.GetItem().SequenceEqual(GetItem());

    public override string ToString() => dictionary + " stream (" + data.Count + " bytes)";
}
