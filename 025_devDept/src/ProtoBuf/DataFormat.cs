namespace ProtoBuf
{

    /// <summary>
    /// Indicates how numbers should be processed by default (for example by <see cref="ProtoWriter.WriteInt64"/> etc);
    /// a bit can be set to indicate zigzag variant encodings
    /// </summary>
    /// <remarks>Not all values are used in .proto as directly equivalent; fixed/signed/unsigned are normally
    /// specified via the ".proto" encoding, but in .NET this is specified as (for example) "int" vs "uint" vs
    /// "sint" vs "fixed32" - so we don't always expect to see the <c>format="..."</c> token
    /// in <c>proto</c> attributes.</remarks>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum DataFormat
    {
        /// <summary>
        /// Default; Base-128 variant encoding, not zigzag encoded, default (system) endian-encoding
        /// </summary>
        Default = 0,
        /// <summary>
        /// Uses zigzag variant encoding (only affects "sint32/sint64")
        /// </summary>
        ZigZag = 1,
        /// <summary>
        /// Uses twos-compliment encoding (only affects "int32/int64")
        /// </summary>
        TwosComplement = 2,
        /// <summary>
        /// Uses fixed-length encoding
        /// </summary>
        FixedSize = 3,
        /// <summary>
        /// Indicates that the data is a "group" (an alternative encoding using start/end tokens)
        /// </summary>
        Group = 4,
        /// <summary>
        /// Internally implies an alternative encoding for a well-known type (for example, DateTime can be written as a number of ticks (integer) or as the textual ticks (fixed length field, string data)
        /// </summary>
        WellKnown = 5,
    }
}
