/// <summary>
/// Version contract with a revision list, a count getter and a version that is set but not read
/// here.
/// </summary>
internal interface IVersionedItem
{
    DelimitedStringList GetRevision();
    int GetCount();
    void SetVersion(int version);
}
