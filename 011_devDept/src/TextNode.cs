/// <summary>
/// A child of a scene node (SceneNode2.Children); the readers only carry it along.
/// </summary>
internal sealed class TextNode
{
}
