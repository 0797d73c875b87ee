/// <summary>
/// Where a WPF render surface (RenderHost2) stands: Null once RenderHost has presented it and it
/// is no longer queued, Disposed after Shutdown has released its texture, view and query.
/// </summary>
internal enum HostState
{
	Null,
	Disposed
}
