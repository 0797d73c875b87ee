/// <summary>
/// A source of items read from a byte stream that can be moved to a byte position; the next item
/// is read from there.
/// </summary>
internal interface IBaseCommon : IItemSource
{
    void SetPosition(long position);
}
