/// <summary>
/// Anything that reports a title string and a canvas surface.
/// </summary>
internal interface INamedSource
{
    string GetTitle();
    CanvasSurface GetCanvas();
}
