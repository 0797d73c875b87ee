/// <summary>
/// Contract for a consumer that accepts block readers and reports an integer priority.
/// </summary>
internal interface ICommandSink
{
    void Submit(BlockReader reader);
    int GetPriority();
}
