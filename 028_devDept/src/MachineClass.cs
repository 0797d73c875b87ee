/// <summary>
/// Machine class choices; Any is zero, so it is the default value.
/// </summary>
internal enum MachineClass
{
    Any = 0,
    Desktop = 1,
    Laptop = 2,
    Physical = 3,
    Virtual = 4,
}
