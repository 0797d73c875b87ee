/// <summary>
/// The data a ChunkDescriptor points into (Offset and Length are within it); the descriptor only
/// holds it.
/// </summary>
internal sealed class Payload2
{
}
