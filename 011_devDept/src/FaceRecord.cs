/// <summary>
/// One face of a channel material (Material2.Faces); the readers only carry it along.
/// </summary>
internal sealed class FaceRecord
{
}
