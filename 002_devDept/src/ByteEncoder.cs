using System.Text;

/// <summary>
/// The one-byte-per-character encoding of PDF syntax (ISO 8859-1): each char 0-255 is one byte.
/// </summary>
internal static class ByteEncoder
{
    public static readonly Encoding Encoding = Encoding.GetEncoding(28591);

    public static byte[] GetBytes(string text) => Encoding.GetBytes(text);

    public static string GetString(byte[] bytes) => Encoding.GetString(bytes);
}
