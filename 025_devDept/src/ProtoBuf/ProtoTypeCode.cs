namespace ProtoBuf
{

    /// <summary>
    /// Indicates the known type of an object during serialization
    /// </summary>
    internal enum ProtoTypeCode
    {
        /// <summary>
        /// 0 is the default value of the enum. Values 2 and 17 are unused, and the non-primitive
        /// types start at 100, so codes must not be assumed contiguous.
        /// </summary>
        Empty = 0,
        /// <summary>
        /// The data is not one of the Bcl types that has special handling
        /// </summary>
        Unknown = 1,
        /// <summary>
        /// Is the type a Boolean?
        /// </summary>
        Boolean = 3,
        /// <summary>
        /// Is the type a Char?
        /// </summary>
        Char = 4,
        /// <summary>
        /// Is the type a SByte?
        /// </summary>
        SByte = 5,
        /// <summary>
        /// Is the type a Byte?
        /// </summary>
        Byte = 6,
        /// <summary>
        /// Is the type an Int16?
        /// </summary>
        Int16 = 7,
        /// <summary>
        /// Is the type a UInt16?
        /// </summary>
        UInt16 = 8,
        /// <summary>
        /// Is the type an Int32?
        /// </summary>
        Int32 = 9,
        /// <summary>
        /// Is the type a UInt32?
        /// </summary>
        UInt32 = 10,
        /// <summary>
        /// Is the type an Int64?
        /// </summary>
        Int64 = 11,
        /// <summary>
        /// Is the type a UInt64?
        /// </summary>
        UInt64 = 12,
        /// <summary>
        /// Is the type a Single?
        /// </summary>
        Single = 13,
        /// <summary>
        /// Is the type a Double?
        /// </summary>
        Double = 14,
        /// <summary>
        /// Is the type a Decimal?
        /// </summary>
        Decimal = 15,
        /// <summary>
        /// Is the type a DateTime?
        /// </summary>
        DateTime = 16,
        /// <summary>
        /// Is the type a String?
        /// </summary>
        String = 18,
        /// <summary>
        /// Is the type a TimeSpan?
        /// </summary>
        TimeSpan = 100,
        /// <summary>
        /// Is the type a byte-array?
        /// </summary>
        ByteArray = 101,
        /// <summary>
        /// Is the type a Guid?
        /// </summary>
        Guid = 102,
        /// <summary>
        /// Is the type a Uri?
        /// </summary>
        Uri = 103,
        /// <summary>
        /// Is the type a Type?
        /// </summary>
        Type = 104,
    }
}
