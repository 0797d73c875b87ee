/// <summary>
/// What a licence does when its secure storage cannot be opened: go on without it, go on only
/// where no user can be asked (services, non-interactive hosts), or fail. The values follow the
/// storage requirement of the licence data (not required, required except there, required).
/// </summary>
internal enum FallbackMode
{
    Disabled = 0,
    Automatic = 1,
    Required = 2,
}
