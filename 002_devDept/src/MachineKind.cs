/*
 * Machine kinds; Any is zero, so it is the default value.
 */
#pragma warning disable 114
#pragma warning disable 108

internal enum MachineKind {
    Any = 0,
    Desktop = 1,
    Laptop = 2,
    Physical = 3,
    Virtual = 4
}
