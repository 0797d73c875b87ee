/// <summary>
/// Where LicenseChecker's hidden steps report usage (telemetry); the checker's own code reads no
/// member of it.
/// </summary>
internal sealed class TelemetrySink
{
}
