/// <summary>
/// Title and enabled values as get and set pairs, plus a factory that creates a ViewControl.
/// </summary>
internal interface ISettingsStore
{
    string GetTitle();
    void SetTitle(string title);
    bool IsEnabled();
    void SetEnabled(bool enabled);
    ViewControl CreateWriter(string name, LicenseValidator validator);
}
