/// <summary>
/// Common base of the measuring helpers (angle calculator, placeholder counter); it adds no
/// behaviour of its own.
/// </summary>
internal class MeasureBase
{
}
