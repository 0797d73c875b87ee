/// <summary>
/// Five cutter shape codes numbered 0 to 4, with generic as the last one.
/// </summary>
internal enum CutterShape
{
    ball = 0,
    bull = 1,
    flat = 2,
    drill = 3,
    generic = 4,
}
