/// <summary>
/// A layer whose base is given a default data context.
/// </summary>
internal sealed class SceneLayer : SceneLayerBase
{
	public SceneLayer(LayerOptions options)
		: base(default(DataContext), options)
	{
	}
}
