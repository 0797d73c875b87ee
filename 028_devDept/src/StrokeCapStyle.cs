/// <summary>
/// Line cap styles butt, round and projecting square, coded 0, 1 and 2.
/// </summary>
internal enum StrokeCapStyle
{
    Butt = 0,
    Round = 1,
    ProjectingSquare = 2,
}
