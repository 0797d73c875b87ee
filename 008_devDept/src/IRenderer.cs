/// <summary>
/// Renders an afj source into an oe result.
/// </summary>
internal interface IRenderer
{
	oe Render(afj source);
}
