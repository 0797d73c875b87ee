/// <summary>
/// Holds the key-file text a session reads in place of its target assembly's ObfuscationAttribute
/// feature (see LicenseSession's constructor).
/// </summary>
internal sealed class FeatureOverride
{
    private readonly string value;

    public FeatureOverride(string value)
    {
        this.value = value;
    }

    public string GetValue()
    {
        return value;
    }
}
