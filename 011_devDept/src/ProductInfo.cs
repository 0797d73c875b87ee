/// <summary>
/// Holds product metadata (version numbers, title, author, company, creation ticks, lifetime, key
/// and flags) behind get and set pairs. The setters do no checks, so null strings and any numbers
/// are stored as given.
/// </summary>
sealed class ProductInfo
{
    private ushort versionMajor;

    private ushort versionMinor;

    private string title;

    private string author;

    private string company;

    private long createdTicks;

    private long lifetime;

    private string key;

    /// <summary>
    /// Kept as a plain long; this class never reads or combines its bits.
    /// </summary>
    private long flags;
    /// <summary>
    /// Defaults are zero for numbers and empty strings for text, except lifetime, which starts at
    /// -1; a fresh instance therefore holds no null strings.
    /// </summary>
    public ProductInfo()
    {
        SetVersionMajor(0);
        SetVersionMinor(0);
        SetTitle(string.Empty);
        SetAuthor(string.Empty);
        SetCompany(string.Empty);
        SetCreatedTicks(0);
        SetLifetime(-1);
        SetKey(string.Empty);
        SetFlags(0);
    }

    public ushort GetVersionMajor()
    {
        return versionMajor;
    }

    public void SetVersionMajor(ushort value)
    {
        versionMajor = value;
    }

    public ushort GetVersionMinor()
    {
        return versionMinor;
    }

    public void SetVersionMinor(ushort value)
    {
        versionMinor = value;
    }

    public string GetTitle()
    {
        return title;
    }

    public void SetTitle(string value)
    {
        title = value;
    }

    public string GetAuthor()
    {
        return author;
    }

    public void SetAuthor(string value)
    {
        author = value;
    }

    public string GetCompany()
    {
        return company;
    }

    public void SetCompany(string value)
    {
        company = value;
    }

    public long GetCreatedTicks()
    {
        return createdTicks;
    }

    public void SetCreatedTicks(long value)
    {
        createdTicks = value;
    }

    public long GetLifetime()
    {
        return lifetime;
    }

    public void SetLifetime(long value)
    {
        lifetime = value;
    }

    public string GetKey()
    {
        return key;
    }

    public void SetKey(string value)
    {
        key = value;
    }

    public long GetFlags()
    {
        return flags;
    }

    public void SetFlags(long value)
    {
        flags = value;
    }
}
