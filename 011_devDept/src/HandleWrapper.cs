class HandleWrapper : ICountable
{
    VersionedHeader header;
    public HandleWrapper(VersionedHeader a, int b)
    {
        header = a;
    }

    public int Count()
    {
        return header.Count();
    }

    public static HandleWrapper Read(ParameterBlock a)
    {
        return new HandleWrapper(VersionedHeader.Read(a), a.GetSource().ReadAlignedInt());
    }
}
