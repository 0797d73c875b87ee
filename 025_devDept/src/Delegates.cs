internal delegate void RenderCallback(devDept.Graphics.RenderContextBase context, devDept.Graphics.VBOParams parameters);

/// <summary>
/// firstValidation lets the callback distinguish the first validation from later ones.
/// </summary>
internal delegate bool ValidateCallback(ILicensed licensed, LicenseSession session, bool firstValidation);

internal delegate bool FilterPredicate(ActivationLicense license, LicenseSession session);

/// <summary>
/// Receives the session and its error report when a licence request fails.
/// </summary>
internal delegate void ActivationHandler(LicenseSession session, string report);

internal delegate void ProgressChangedHandler(object sender, ResultEventArgs e);

/// <summary>
/// Returns the ZaltaVex ValidationResult defined below, where Retry and Canceled are distinct from
/// Invalid.
/// </summary>
internal delegate ZaltaVex.Licensing.v5.ValidationResult ValidationCallback(LicenseSession session, bool firstValidation, object[] customParams);
