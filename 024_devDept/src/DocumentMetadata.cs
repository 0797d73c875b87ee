/// <summary>
/// Mutable holder of document metadata: a two-part format version, title, author, subject,
/// keywords, a creation tick count, a sort key and a byte size. Each field has a plain getter and
/// setter with no validation, so a caller may store null strings or negative numbers.
/// </summary>
internal sealed class DocumentMetadata
{
    private ushort formatMajor;
    private ushort formatMinor;
    private string title;
    private string author;
    private string subject;
    private long createdTicks;
    private long sortKey;
    private string keywords;
    private long sizeBytes;

    public DocumentMetadata()
    {
        // The constructor sets its defaults through the setters: zero for the version and numbers,
        // and empty rather than null strings, so a fresh instance returns empty strings from its
        // getters.
        SetFormatMajor((ushort)0);
        SetFormatMinor((ushort)0);
        SetTitle(string.Empty);
        SetAuthor(string.Empty);
        SetSubject(string.Empty);
        SetCreatedTicks(0);
        // Unlike the other numeric fields, the sort key starts at -1 rather than 0.
        SetSortKey((long)-1);
        SetKeywords(string.Empty);
        SetSizeBytes(0);
    }

    public ushort GetFormatMajor()
    {
        return formatMajor;
    }

    public void SetFormatMajor(ushort value)
    {
        formatMajor = value;
    }

    public ushort GetFormatMinor()
    {
        return formatMinor;
    }

    public void SetFormatMinor(ushort value)
    {
        formatMinor = value;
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

    public string GetSubject()
    {
        return subject;
    }

    public void SetSubject(string value)
    {
        subject = value;
    }

    public long GetCreatedTicks()
    {
        return createdTicks;
    }

    public void SetCreatedTicks(long value)
    {
        createdTicks = value;
    }

    public long GetSortKey()
    {
        return sortKey;
    }

    public void SetSortKey(long value)
    {
        sortKey = value;
    }

    public string GetKeywords()
    {
        return keywords;
    }

    public void SetKeywords(string value)
    {
        keywords = value;
    }

    public long GetSizeBytes()
    {
        return sizeBytes;
    }

    public void SetSizeBytes(long value)
    {
        sizeBytes = value;
    }
}
