/// <summary>
/// Decodes base64 text to bytes; text that is null or not base64 gives null.
/// </summary>
internal static class Base64Decoder
{
    public static byte[] Decode(string text)
    {
        if (text == null)
            return null;

        try
        {
            return System.Convert.FromBase64String(text);
        }
        catch (System.FormatException)
        {
            return null;
        }
    }
}
