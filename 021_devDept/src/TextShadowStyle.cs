/// <summary>
/// The shadow a DropShadowLabel draws under its text: None hides its DropShadow, Soft shows it with
/// the DropShadow defaults (one pixel down and right, blur 3, black at opacity 64).
/// </summary>
internal enum TextShadowStyle
{
    None,
    Soft
}
