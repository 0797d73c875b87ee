/// <summary>
/// The value kinds of group codes and the indexes of the section sentinels, as ClassifyCode
/// returns them and GetKeyBytes reads them.
/// </summary>
static partial class CodeTables
{
    /// <summary>
    /// The kind of value a group code carries. The writers switch on the number: 1 a string,
    /// 2 three doubles, 3 a double, 4 a short, 5 an int, 6 and 10 one byte, 7 a binary chunk with a
    /// one-byte length, 8 and 9 an 8-byte handle, 11 a long; 0 has no value.
    /// </summary>
    public enum CodeCategory
    {
        None = 0,
        String = 1,
        Point3D = 2,
        Double = 3,
        Int16 = 4,
        Int32 = 5,
        Byte = 6,
        Chunk = 7,
        Handle = 8,
        ObjectId = 9,
        Bool = 10,
        Int64 = 11
    }

    /// <summary>
    /// Index of a 16-byte sentinel in the table GetKeyBytes holds; the writers also pass 7 and 8
    /// as plain numbers.
    /// </summary>
    public enum KeyIndex
    {
        HeaderEnd = 1,
        PreviewBegin = 2,
        PreviewEnd = 3,
        SecondHeaderBegin = 4,
        SecondHeaderEnd = 5,
        R_7 = 7,
        R_8 = 8
    }
}
