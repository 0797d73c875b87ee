/*
 * Builds a Document2 from a list of Element3 records according to load options.
 */
using System.Collections.Generic;

internal interface MeshGenerator
{
  Document2 LoadRecords(IList<Element3> records, LoadOptions options);
}
