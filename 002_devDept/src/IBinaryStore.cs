/// <summary>
/// Seekable byte store whose single-byte writes and reads both take an IVisibilityTester.
/// </summary>
internal interface IBinaryStore : IDescriptorHolder
{
    void SetPosition(long position);
    long GetPosition();
    long GetLength();
    void WriteValue(byte value, IVisibilityTester tester);
    void ReadValue(IVisibilityTester tester);
}
