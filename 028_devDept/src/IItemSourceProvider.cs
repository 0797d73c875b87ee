/// <summary>
/// Hands out a single state holder as the source of items.
/// </summary>
internal interface IItemSourceProvider
{
    IStateHolder GetSource();
}
