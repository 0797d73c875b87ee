/// <summary>
/// Fill rule of a painted or clipping path: even-odd (the starred operators f*, B*, b*, W*) or
/// nonzero winding (f, F, B, b, W). The values are the ones the operators cast.
/// </summary>
internal enum BooleanFormat
{
    EvenOdd = 1,
    NonZero = 2,
}
