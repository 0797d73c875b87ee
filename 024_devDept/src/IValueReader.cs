/// <summary>
/// Reads an expression after a marker byte and reports end of input.
/// </summary>
internal interface IValueReader
{
    bool IsAtEnd();

    bool TryReadValue(byte marker, IByteStream2 stream, out Expression2 value);
}
