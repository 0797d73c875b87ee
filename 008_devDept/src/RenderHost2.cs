internal sealed class RenderHost2 {
	public readonly SharpDX.Direct3D11.Texture2D Session;
	public readonly SharpDX.Direct3D11.RenderTargetView Buffers;
	internal SharpDX.Direct3D11.Query Renderer;
	internal HostState State;
	/// <summary>
	/// Buffers is built from Session, so Session has to be created first.
	/// </summary>
	internal RenderHost2(SharpDX.Direct3D11.Device session, SharpDX.Direct3D11.Texture2DDescription config) {
		Session = new SharpDX.Direct3D11.Texture2D(session, config);
		Buffers = new SharpDX.Direct3D11.RenderTargetView(session, (SharpDX.Direct3D11.Resource)Session);
		SharpDX.Direct3D11.QueryDescription settings = new SharpDX.Direct3D11.QueryDescription();
		settings.Type = SharpDX.Direct3D11.QueryType.Event;
		Renderer = new SharpDX.Direct3D11.Query(session, settings);
	}
	/// <summary>
	/// State becomes Disposed only after all three Dispose calls return. If one throws, the later
	/// ones are not run and State keeps its earlier value.
	/// </summary>
	internal void Shutdown() {
		Session.Dispose();
		Buffers.Dispose();
		Renderer.Dispose();
		State = HostState.Disposed;
	}
}
