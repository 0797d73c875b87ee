/// <summary>
/// Holds one string, null until SetValue is called, as a ConfigBase whose GetTag always reports 0.
/// </summary>
internal sealed class NamedValue : global::ConfigBase
{
    private string value;

    public NamedValue()
    {
    }

    public string GetValue() => value;

    public void SetValue(string newValue) => value = newValue;

    [global::System.Runtime.CompilerServices.SpecialName]
    public override byte GetTag()
    {
        return 0;
    }
}
