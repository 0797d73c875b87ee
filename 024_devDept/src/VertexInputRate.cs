/// <summary>
/// Two input rates: per-vertex data as 0 and per-instance data as 1.
/// </summary>
internal enum VertexInputRate
{
    PerVertexData = 0,
    PerInstanceData = 1
}
