using System.Collections.Generic;

/// <summary>
/// One filter a stream's data is encoded with, undone by Decode.
/// </summary>
internal interface IDecoder
{
    /// <summary>False for a filter that cannot be decoded here; the data is then left encoded.</summary>
    bool IsEnabled();

    /// <summary>
    /// Decodes the bytes; the parameters are the stream's dictionary and index is the filter's
    /// place in its filter list.
    /// </summary>
    byte[] Decode(IReadOnlyList<byte> bytes, ValueDictionary parameters, int index);
}
