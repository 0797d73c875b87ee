namespace ProtoBuf
{

    /// <summary>
    /// How should the byte-length prefix be encoded for length-prefixd buffers?
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum PrefixStyle
    {
        /// <summary>
        /// No length prefix is used for buffers, since the length of the buffer can be determined in advance
        /// </summary>
        None = 0x00,
        /// <summary>
        /// Length-prefixed buffers use base-128 encoding
        /// </summary>
        Base128 = 0x01,
        /// <summary>
        /// Length-prefixd buffers use little-endian <see cref="Fixed32"/> encoding
        /// </summary>
        Fixed32 = 0x02,
        /// <summary>
        /// Length-prefixd buffers use big-endian <see cref="Fixed32"/> encoding
        /// </summary>
        Fixed32BigEndian = 0x03,
    }
}
