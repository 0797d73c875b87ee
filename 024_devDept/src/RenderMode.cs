/// <summary>
/// Mode of a RenderSettings snapshot; StatusMapper gives it from a name, Unknown for any other text.
/// </summary>
internal enum RenderMode
{
    Unknown,
    Default,
    Primary,
    Extended,
    Standard,
    Simple,
    Composite,
    Basic,
    ExtendedOverlay,
    PrimaryOverlay
}
