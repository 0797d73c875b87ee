/// <summary>
/// An object record of a drawing file.
/// </summary>
internal sealed class ObjectRecord
{
}
