/// <summary>
/// The host details LicenseChecker keeps for its hidden steps (hostInfo); the checker's own code
/// reads no member of it.
/// </summary>
internal sealed class HostInfo
{
}
