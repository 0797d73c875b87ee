/*
 * Adds to IListProvider a lookup of decoders by values and component kind.
 */
using System.Collections.Generic;

internal interface IFontCatalog : IListProvider
{
	IReadOnlyList<IDecoder> GetDecoders(ValueDictionary values, ComponentKind kind);
}
