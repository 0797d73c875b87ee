/// <summary>
/// Disposable because it may hold unmanaged storage. Clone returns a separate buffer that must be
/// disposed on its own.
/// </summary>
internal interface IByteBuffer : System.IDisposable { int GetPosition(); void ReadByte(int index, out byte value); void WriteByte(int index, ref byte value); void Truncate(); IByteBuffer Clone(); }
