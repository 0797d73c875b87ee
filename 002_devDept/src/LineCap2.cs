/// <summary>
/// Three line cap styles numbered 0 to 2, with Butt first.
/// </summary>
internal enum LineCap2
{
    Butt = 0,
    Round = 1,
    ProjectingSquare = 2,
}
