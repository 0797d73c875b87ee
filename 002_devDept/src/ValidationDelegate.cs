/// <summary>
/// Predicate over a ProductLicense and a LicenseValidator that returns a bool.
/// </summary>
internal delegate bool ValidationDelegate(ProductLicense license, LicenseValidator validator);
