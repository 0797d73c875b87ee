/// <summary>
/// Validation callback that takes a validator, a silent flag and an object argument array, and
/// returns a ValidationResult.
/// </summary>
internal delegate ZaltaVex.Licensing.v5.ValidationResult LicenseValidator3(LicenseValidator validator, bool silent, object[] args);
