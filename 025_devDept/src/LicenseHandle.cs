/// <summary>
/// Which handler a licence guard creates for its dialog (LicenseGuard.CreateHandler and its overrides).
/// </summary>
internal enum LicenseHandle
{
    Eyeshot,
    ROW_MAJOR,
    Server
}
