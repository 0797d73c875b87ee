/// <summary>
/// Declares one parameterless Create method that produces a ResolvedValue on each call.
/// </summary>
internal interface IValueFactory
{
    ResolvedValue Create();
}
