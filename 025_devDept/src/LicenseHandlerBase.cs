/// <summary>
/// Resolves a permission for a named component within a session and returns a ResultCode.
/// </summary>
internal interface LicenseHandlerBase
{
  ResultCode ResolvePermission(LicenseSession session, LicenseComponent2 component, string name);
}
