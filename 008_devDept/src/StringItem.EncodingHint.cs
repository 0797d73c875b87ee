internal sealed partial class StringItem
{
    /// <summary>
    /// How the string's text was encoded in the file, and so how it is written back.
    /// </summary>
    internal enum EncodingHint
    {
        /// <summary>One byte a character.</summary>
        Default,

        /// <summary>UTF-16, little-endian.</summary>
        Unicode,

        /// <summary>UTF-16, big-endian, written after its byte order mark.</summary>
        BigEndianUnicode,
    }
}
