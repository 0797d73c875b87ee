internal sealed class TextBuffer : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public char Begin;

    public char End;

    public char[] Chars;

    public char[] Buffer;

    public uint Length2;

    public ChunkInfo[] Runs;

    public TextBuffer()
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public ChunkData GetHandle()
    {
        return handle;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetHandle(ChunkData a)
    {
        handle = a;
    }
}
