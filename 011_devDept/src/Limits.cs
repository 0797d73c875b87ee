/// <summary>
/// Holds one static, writable size limit, MaxChunkSize, which starts at 65536.
/// </summary>
internal static class Limits
{
    public static int MaxChunkSize = 65536;
}
