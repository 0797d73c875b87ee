/// <summary>
/// Keeps a call's name and its first argument, both read once at construction.
/// </summary>
internal sealed class ErrorDetails
{
    public string FunctionName;
    public string FirstArgument;

    public ErrorDetails(FunctionCall call)
    {
        FunctionName = call.Name;
        FirstArgument = call.GetArgument(0);
    }
}
