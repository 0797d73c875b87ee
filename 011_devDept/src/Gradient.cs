/// <summary>
/// Shading data of a channel material (Material2.Shading) and the parent of a channel header (Header.parent); the readers only carry it along.
/// </summary>
internal sealed class Gradient
{
}
