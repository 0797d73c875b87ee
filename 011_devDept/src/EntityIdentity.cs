/// <summary>
/// What a queued message reports about an entry: added, moved or renamed.
/// </summary>
internal enum EntityIdentity
{
    Added,
    Moved,
    Renamed
}
