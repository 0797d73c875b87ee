/// <summary>
/// Wraps a long handle with a getter and setter, and builds an ODA HandleSurrogate around this
/// holder.
/// </summary>
sealed class HandleHolder
{
    long handle;

    public HandleHolder(long value)
    {
        SetValue(value);
    }

    public long GetValue()
    {
        return this.handle;
    }

    public void SetValue(long value)
    {
        this.handle = value;
    }

    public devDept.Serialization.ODA.HandleSurrogate CreateSurrogate()
    {
        return new devDept.Serialization.ODA.HandleSurrogate(this);
    }
}
