/// <summary>
/// Reads and writes one string value, toggles an enabled switch, and loads named entries.
/// </summary>
internal interface IConfigStore
{
    string GetValue();
    void SetValue(string value);
    bool IsEnabled();
    void SetEnabled(bool enabled);
    ConfigEntry LoadEntry(string name, Document document);
}
