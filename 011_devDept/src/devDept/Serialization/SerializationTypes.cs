/*
 * Declares an interface for surrogates carrying a settable integer reference id, and byte-backed
 * enums for content, file and serialization kinds.
 */
namespace devDept.Serialization
{
    public interface ISurrogateWithReferenceId
    {
        int ReferenceId
        {
            get;
            set;
        }
    }

    public enum contentType : byte
    {
        None = 0,
        Geometry = 1,
        Tessellation = 2,
        /// <summary>
        /// Equals Geometry plus Tessellation, 1 + 2.
        /// </summary>
        GeometryAndTessellation = 3,
        Binary = 4,
    }

    public enum fileType : byte
    {
        Standard = 0,
        Assembly = 1,
    }

    public enum serializationType : byte
    {
        Uncompressed = 0,
        Compressed = 1,
        WithLengthPrefix = 2,
    }
}
