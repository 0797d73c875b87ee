/// <summary>
/// Reads the tokens of a document one at a time, with a byte position that can be moved.
/// </summary>
internal interface IClockSource : IResultSource
{
    /// <summary>The byte position the next token is read from.</summary>
    long GetTicks();

    /// <summary>Moves so that the next token is read from the byte position.</summary>
    void SetTicks(long position);

    /// <summary>The length of the data read.</summary>
    long GetOffsetTicks();
}
