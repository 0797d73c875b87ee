/// <summary>
/// Maps one int value to an int index through GetIndexOf.
/// </summary>
internal interface IIndexResolver
{
    int GetIndexOf(int value);
}
