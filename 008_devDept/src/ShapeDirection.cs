/// <summary>
/// The way a shape's line runs from its start point to its end point: left, right, up or down
/// along an axis, or Unknown when it runs along neither.
/// </summary>
internal enum ShapeDirection
{
    Unknown,
    Left,
    Right,
    Up,
    Down
}
