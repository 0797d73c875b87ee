/// <summary>
/// The render context a drawing object header or an extended record carries; the records only
/// hold it.
/// </summary>
internal sealed class RenderState2
{
}
