/// <summary>
/// One edge record of a MeshData (also the trailer of a NamePair record); the holders only keep it.
/// </summary>
internal sealed class GroupRecord
{
}
