/*
 * Three lookups that return read-only IEncryptor lists: by dictionary, by a list of names, or all
 * of them.
 */
using System.Collections.Generic;

internal interface IEntityQueries
{
    IReadOnlyList<IEncryptor> GetSubItems(PdfDictionary values);
    IReadOnlyList<IEncryptor> GetFilteredSubItems(IReadOnlyList<PdfName> names);
    IReadOnlyList<IEncryptor> GetAllSubItems();
}
