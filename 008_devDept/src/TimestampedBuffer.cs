using System;

/// <summary>
///     A byte range tagged with the time it was created.
/// </summary>
internal sealed class TimestampedBuffer
{
    public byte[] Bytes;
    public int Offset;
    public int Length;
    /// <summary>
    /// The timestamp is taken at construction, with one extra tick added.
    /// </summary>
    public DateTime Stamp = DateTime.UtcNow.AddTicks(1L);

    public TimestampedBuffer()
    {
    }
}
