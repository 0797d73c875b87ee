/// <summary>
/// Value key pairing a page id with a version. Two keys are equal only when both parts match, and
/// the hash mixes them as (5723 + hash of id) * 97 + hash of version, so id 1 and version 2 give
/// 5724 * 97 + 2 = 555230.
/// </summary>
internal struct PageKey
{
    private readonly long _pageId;
    private readonly int _version;

    public PageKey(long pageId, int version)
    {
        _pageId = pageId;
        _version = version;
    }

    public readonly long PageId()
    {
        return _pageId;
    }

    public readonly int Version()
    {
        return _version;
    }

    public override bool Equals(object obj)
    {
        if (obj is PageKey other)
        {
            return other.PageId() == PageId() && other.Version() == Version();
        }
        return false;
    }

    public override int GetHashCode()
    {
        return (5723 + PageId().GetHashCode()) * 97 + Version().GetHashCode();
    }

    public override string ToString()
    {
        return string.Format(StringTable.lha(873896162), PageId(), Version());
    }
}
