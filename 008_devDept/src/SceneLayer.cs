/// <summary>
/// Scene layer built from options alone, with a default data context.
/// </summary>
internal sealed class OptionSceneLayer : SceneLayerBase
{
	public OptionSceneLayer(LayerOptions options)
		: base(default(DataContext), options)
	{
	}
}
