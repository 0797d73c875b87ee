/// <summary>
/// Shared lock object: any code that locks on SyncRoot is serialised with all other code that locks
/// on it.
/// </summary>
internal static class SyncLock
{
	public static readonly object SyncRoot = new object();
}
