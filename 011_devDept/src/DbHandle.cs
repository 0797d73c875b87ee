internal sealed class DbHandle
{
    private string handle;

    public DbHandle(string value)
    {
        SetHandle(value);
    }

    public string GetHandle()
    {
        return handle;
    }

    public void SetHandle(string value)
    {
        handle = value;
    }

    public devDept.Serialization.ODA.OdDbHandleSurrogate ToSurrogate()
    {
        return new devDept.Serialization.ODA.OdDbHandleSurrogate(this);
    }
}
