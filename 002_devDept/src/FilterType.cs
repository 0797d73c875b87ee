/*
 * Five filter kinds numbered 0 to 4; None is the enum's default.
 */
#pragma warning disable 114
#pragma warning disable 108

internal enum FilterType {
    None = 0,
    Sub = 1,
    Up = 2,
    Average = 3,
    Paeth = 4
}
