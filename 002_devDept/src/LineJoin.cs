/// <summary>
/// Three line join styles numbered 0 to 2, with Miter first.
/// </summary>
internal enum LineJoin
{
    Miter = 0,
    Round = 1,
    Bevel = 2,
}
