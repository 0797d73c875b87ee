internal sealed class ContextHolder
{
    public Buffer2 Storage;

    public int Revision;

    /// <summary>
    /// Revision starts at zero with a fresh, empty buffer.
    /// </summary>
    public ContextHolder()
    {
        Storage = new Buffer2();
    }
}
