/// <summary>
/// A reference from one drawing record to another (owner, style, layer, material and the like).
/// The records only hold it and pass it on; a null reference means none.
/// </summary>
internal sealed class BlockInfo
{
}
