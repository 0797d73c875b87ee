/// <summary>
/// One operator of a calculator function: it takes its operands from the execution context's
/// stack and pushes its results back.
/// </summary>
internal interface IItemHandler
{
    void HandleItem(ExecutionContext context);
}
