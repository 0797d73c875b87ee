/// <summary>
/// Pairs a ComponentOwner with two integer indices; ToString prints SecondIndex before FirstIndex,
/// so firstIndex 1 and secondIndex 2 give "item (2, 1)".
/// </summary>
internal struct IndexedComponent
{
    public ComponentOwner Item;
    public int FirstIndex;
    public int SecondIndex;

    public IndexedComponent(int firstIndex, int secondIndex, ComponentOwner item)
    {
        FirstIndex = firstIndex;
        Item = item;
        SecondIndex = secondIndex;
    }

    public override string ToString()
    {
        return string.Format("{0} ({1}, {2})", Item, SecondIndex, FirstIndex);
    }
}
