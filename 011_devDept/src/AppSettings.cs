using System;

internal sealed class AppSettings
{
    private string productName;
    private string version;
    /// <summary>
    /// Major and minor are stored apart from the version string, and nothing here keeps the two in
    /// step.
    /// </summary>
    private uint major;
    private uint minor;
    private string copyright;
    private Tuning environment;
    private long startOffset;
    private long endOffset;
    private string comment;
    private static readonly Lazy<AppSettings> instance = new Lazy<AppSettings>((Func<AppSettings>)(() => new AppSettings ( )));
    private AppSettings()
    {
    }
    public static AppSettings GetInstance()
    {
        return instance.Value;
    }
    public string GetProductName()
    {
        return productName;
    }
    public void SetProductName(string value)
    {
        productName = value;
    }
    public string GetVersion()
    {
        return version;
    }
    public void SetVersion(string value)
    {
        version = value;
    }
    public uint GetMajor()
    {
        return major;
    }
    public void SetMajor(uint value)
    {
        major = value;
    }
    public uint GetMinor()
    {
        return minor;
    }
    public void SetMinor(uint value)
    {
        minor = value;
    }
    public string GetCopyright()
    {
        return copyright;
    }
    public void SetCopyright(string value)
    {
        copyright = value;
    }
    public Tuning GetEnvironment()
    {
        return environment;
    }
    public void SetEnvironment(Tuning value)
    {
        environment = value;
    }
    public long GetStartOffset()
    {
        return startOffset;
    }
    public void SetStartOffset(long value)
    {
        startOffset = value;
    }
    public long GetEndOffset()
    {
        return endOffset;
    }
    public void SetEndOffset(long value)
    {
        endOffset = value;
    }
    public string GetComment()
    {
        return comment;
    }
    public void SetComment(string value)
    {
        comment = value;
    }
}
