/// <summary>
/// Predicate over a settings store, a license validator and a boolean input.
/// </summary>
internal delegate bool FilterDelegate(ISettingsStore store, LicenseValidator validator, bool value);
