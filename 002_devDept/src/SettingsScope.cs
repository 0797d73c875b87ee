/// <summary>
/// SharedOrUser equals 3, the bitwise union of User (1) and Shared (2).
/// </summary>
internal enum SettingsScope
{
    NotSet = 0,
    User = 1,
    Shared = 2,
    SharedOrUser = 3,
}
