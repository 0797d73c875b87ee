/// <summary>
/// When a licence keeps its state in the machine-wide store, which takes administrator rights:
/// never, for applications and services as the host decides, or always. The values follow the
/// administrator requirement of the licence data (no, applications and services, all).
/// </summary>
internal enum ProtectionLevel
{
    None = 0,
    Automatic = 1,
    Always = 2,
}
