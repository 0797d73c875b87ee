/// <summary>
/// Contract for an index-based lookup of names, labels and sort orders, with a load check and a
/// name-to-index search.
/// </summary>
internal interface IResourceLookup2
{
    bool IsLoaded();

    string GetName(int index);

    string GetLabel(int index);

    int GetSortOrder(int index);

    int IndexOf(string name);
}
