/// <summary>
/// Declares one parameterless Execute method returning nothing, for implementers to define.
/// </summary>
internal interface IExecutable
{
    void Execute();
}
