/*
 * Builds a document store from a layout context and a list of keys.
 */
using System.Collections.Generic;

internal interface ILayoutBuilder
{
    [CacheHint]
    IDocumentStore BuildLayout(LayoutContext context, IReadOnlyList<IKey> keys);
}
