/// <summary>
/// Stored as a byte, with AxisX through AxisZ numbered 0 to 2.
/// </summary>
internal enum AxisKind2 : byte
{
    AxisX = 0,
    AxisY = 1,
    AxisZ = 2,
}
