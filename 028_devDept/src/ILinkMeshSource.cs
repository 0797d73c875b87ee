/*
 * Supplies lists of byte encoders for meshes, taken from a link, from paint bindings, or from
 * defaults.
 */
using System.Collections.Generic;

internal interface ILinkMeshSource
{
    IReadOnlyList<IByteEncoder> GetMeshesFromLink(LinkRecord link);
    IReadOnlyList<IByteEncoder> GetMeshesFromPaints(IReadOnlyList<Binding> paints);
    IReadOnlyList<IByteEncoder> GetDefaultMeshes();
}
