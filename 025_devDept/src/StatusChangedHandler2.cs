/// <summary>
/// Callback that receives a license session and a status string.
/// </summary>
internal delegate void StatusChangedHandler2(LicenseSession session, string status);
