/// <summary>
/// Each call to Create yields a ResolvedValue.
/// </summary>
internal interface IFactory
{
    ResolvedValue Create();
}
