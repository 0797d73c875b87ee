/*
 * Extends IEntityQueries with a child lookup that also receives an IPersistentStore.
 */
using System.Collections.Generic;

internal interface IDrawableSource : IEntityQueries
{
    IReadOnlyList<IEncryptor> GetChildren(PdfDictionary values, IPersistentStore store);
}
