/// <summary>
/// Writes a decoded drawing as group code and value lines through RunOptions.OutputWriter.
/// </summary>
internal sealed class FieldWriter
{
    /// <summary>
    /// Writes the header section with the version the cursor writes for, then the end of file.
    /// Nothing is written for a version Converter2 does not name.
    /// </summary>
    public static void Write(StreamCursor cursor, DecodeState state)
    {
        int index = System.Array.IndexOf(Converter2.Versions, cursor.LeftNode);
        if (index < 0)
            return;

        WritePair(0, "SECTION");
        WritePair(2, "HEADER");
        WritePair(9, "$ACADVER");
        WritePair(1, Converter2.VersionNames[index]);
        WritePair(0, "ENDSEC");
        WritePair(0, "EOF");
    }

    private static void WritePair(int code, string value)
    {
        RunOptions.OutputWriter.WriteLine(code.ToString().PadLeft(3));
        RunOptions.OutputWriter.WriteLine(value);
    }
}
