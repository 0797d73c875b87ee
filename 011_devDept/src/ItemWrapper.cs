internal class ItemWrapper
{
    public ArchiveNode Inner;

    public ItemWrapper()
    {
    }

    public ItemWrapper(ArchiveNode a)
    {
        Inner = a;
    }

    public ValueKind GetHandle()
    {
        return Inner.GetKind();
    }

    public ArchiveNode GetInner()
    {
        return Inner;
    }

    public string GetName()
    {
        return Inner.GetChildName();
    }
}
