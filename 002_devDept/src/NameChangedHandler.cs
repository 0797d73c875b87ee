/// <summary>
/// Callback that receives a LicenseValidator and a name string.
/// </summary>
internal delegate void NameChangedHandler(LicenseValidator validator, string name);
