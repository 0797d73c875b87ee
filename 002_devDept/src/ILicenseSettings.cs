/// <summary>
/// Settings store extended with one method, GetMode, which returns a PropertyBag.
/// </summary>
internal interface ILicenseSettings : ISettingsStore
{
    PropertyBag GetMode();
}
