/// <summary>
/// Adds no members of its own and passes the given glyph map and true to the ServiceBase
/// constructor.
/// </summary>
internal sealed class GlyphMapService : ServiceBase
{
    public GlyphMapService(GlyphMap glyphMap) : base(glyphMap, true)
    {
    }
}
