/// <summary>
/// One shared object that callers can lock on together.
/// </summary>
internal static class SyncRoots
{
	public static readonly object SyncRoot = new object();
}
