using System.IO;
using System.Text;

/// <summary>
/// Reads drawing files into a DecodeState and converts stored codes to their group code values.
/// </summary>
internal sealed class Converter2
{
    /// <summary>
    /// Result of a read that cannot go on; callers stop at this value or above.
    /// </summary>
    public const int CriticalError = 128;

    /// <summary>
    /// Version names a drawing file starts with, and the version each one is read as.
    /// </summary>
    internal static readonly string[] VersionNames = { "AC1009", "AC1012", "AC1014", "AC1015", "AC1018", "AC1021", "AC1024", "AC1027", "AC1032" };

    internal static readonly DwgVersion[] Versions = { DwgVersion.R_11, DwgVersion.R_13, DwgVersion.R_14, DwgVersion.R_2000, DwgVersion.R_2004, DwgVersion.R_2007, DwgVersion.R_2010, DwgVersion.R_2013, DwgVersion.R_2018 };

    /// <summary>
    /// Line weights in hundredths of a millimetre by stored index; 29, 30 and 31 stand for by layer,
    /// by block and default.
    /// </summary>
    private static readonly int[] LineWeights = { 0, 5, 9, 13, 15, 18, 20, 25, 30, 35, 40, 50, 53, 60, 70, 80, 90, 100, 106, 120, 140, 158, 200, 211 };

    /// <summary>
    /// Reads the file at path into state. Returns 0, or CriticalError when the file is missing or
    /// its version is not known.
    /// </summary>
    public static int Convert(string path, DecodeState state)
    {
        if (!File.Exists(path))
            return CriticalError;

        return ReadVersion(File.ReadAllBytes(path), state);
    }

    /// <summary>
    /// Writes state to the file at path (CommandLine.Run's output, args[0]), as ConsoleRunner's first
    /// choice writes its output through FieldWriter.
    /// </summary>
    public void WriteFile(string path, DecodeState state)
    {
        StreamCursor cursor = new StreamCursor();
        cursor.LeftNode = cursor.RightNode = state.Tree.Head;
        using (RunOptions.OutputWriter = new StreamWriter(path, false))
            FieldWriter.Write(cursor, state);
    }

    /// <summary>
    /// Sets state.Tree.Head from the version name the data starts with.
    /// </summary>
    internal static int ReadVersion(byte[] data, DecodeState state)
    {
        if (data.Length < 6)
            return CriticalError;

        int index = System.Array.IndexOf(VersionNames, Encoding.ASCII.GetString(data, 0, 6));
        if (index < 0)
            return CriticalError;

        state.Tree.Head = Versions[index];
        return 0;
    }

    /// <summary>
    /// Converts a stored line weight index to its group code 370 value: a weight, or -1, -2, -3 for
    /// by layer, by block and default. Unknown indices give 0.
    /// </summary>
    public static int LineWeightGroupCode(int index)
    {
        if (index >= 0 && index < LineWeights.Length)
            return LineWeights[index];

        if (index >= 29 && index <= 31)
            return 28 - index;

        return 0;
    }
}
