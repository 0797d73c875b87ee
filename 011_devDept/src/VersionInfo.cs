/// <summary>
/// Version information of a font layout (Layout.Info); the readers only carry it along.
/// </summary>
internal sealed class VersionInfo
{
}
