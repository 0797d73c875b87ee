/// <summary>
/// Pairs a SceneLayer and a LayerGroup, both created with each new pair.
/// </summary>
internal sealed class LayerPair
{
	public SceneLayer Primary = new SceneLayer();

	public LayerGroup Secondary = new LayerGroup();
}
