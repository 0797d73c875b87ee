/// <summary>
/// Wraps an int value and a byte flag. Equality, ==, != and the hash use only the value, so two
/// keys that differ only in flag compare equal. The flag is fixed at construction, but SetValue
/// changes the value and therefore the hash, so a key should not be changed while it sits in a
/// hashed collection.
/// </summary>
internal struct CacheKey
{
    private int value;
    private readonly byte flag;

    public CacheKey(int wide, byte hasRef) : this()
    {
        this.SetValue(wide);
        this.flag = hasRef;
    }

    public int GetValue()
    {
        return this.value;
    }

    public void SetValue(int wide)
    {
        this.value = wide;
    }

    public byte GetFlag()
    {
        return this.flag;
    }

    public override bool Equals(object obj)
    {
        return (obj is CacheKey) && this.IsEqualTo((CacheKey)obj);
    }

    public bool IsEqualTo(CacheKey other)
    {
        return other.GetValue() == this.GetValue();
    }

    public static bool operator ==(CacheKey a, CacheKey b)
    {
        return a.IsEqualTo(b);
    }

    public static bool operator !=(CacheKey a, CacheKey b)
    {
        return (a == b) == false;
    }

    public override int GetHashCode()
    {
        return this.GetValue().GetHashCode();
    }

    public override string ToString()
    {
        return this.GetValue().ToString();
    }
}
