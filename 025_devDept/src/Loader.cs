/// <summary>
/// Loads an opened input stream into its cursor.
/// </summary>
internal sealed class Loader
{
    /// <summary>
    /// Reads the whole stream the cursor holds (its length is in Offset) into Buffer, sets Size,
    /// rewinds Offset and reads the version into state. Returns Converter2's result.
    /// </summary>
    public static int Load(StreamCursor cursor, DecodeState state)
    {
        cursor.Buffer = new byte[cursor.Offset];
        cursor.Stream.Position = 0;
        int total = 0;
        int read;
        while (total < cursor.Buffer.Length && (read = cursor.Stream.Read(cursor.Buffer, total, cursor.Buffer.Length - total)) > 0)
            total += read;

        cursor.Size = total;
        cursor.Offset = 0;
        return Converter2.ReadVersion(cursor.Buffer, state);
    }
}
