/// <summary>
/// Record step that matches a single carriage-return (13) or line-feed (10) byte and yields
/// UnitSentinel's instance as the key. Any other byte gives false and a null key, and IsFinished
/// always returns false.
/// </summary>
internal sealed class NewlineMatcher : IRecordStep
{
    private readonly bool finished = false;

    public bool IsFinished()
    {
        return this.finished;
    }

    public bool TryRead(byte value, IByteStreamReader reader, out IKey key)
    {
        key = null;
        bool flag = value != 13 && value != 10;
        bool result;
        if (flag)
        {
            result = false;
        }
        else
        {
            key = UnitSentinel.Instance();
            result = true;
        }
        return result;
    }
}
