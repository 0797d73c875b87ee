internal sealed class AsyncState
{
	public AsyncState()
	{
	}

	public readonly object SyncRoot = new object();

	public byte[] Data;

	public bool IsReady;

	public bool IsClosed;
}
