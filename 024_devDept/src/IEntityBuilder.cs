/*
 * Contract, extending two other interfaces, that exposes an entity's enabled state, position,
 * payload bytes, indices, segments, child entries and a copy of itself.
 */
using System.Collections.Generic;

internal interface IEntityBuilder : ITransformer2, IResolver
{
    bool IsEnabled();
    RotatedRectangle GetPosition();
    byte[] GetPayload();
    ushort[] GetIndices();
    SurfaceSegment[] GetSegments();
    bool HasChildren();
    bool TryGetEntries(out IReadOnlyList<VectorPath> entries);
    IEntityBuilder Clone();
}
