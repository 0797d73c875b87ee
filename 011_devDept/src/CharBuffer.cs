/// <summary>
/// Pairs a char array with a uint Length that nothing here checks against it.
/// </summary>
internal sealed class CharBuffer
{
    public uint Length;

    public char[] Data;
}
