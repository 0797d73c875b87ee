using System.Collections.Generic;

internal interface IListProvider
{
	IReadOnlyList<IDecoder> FindItems(ValueDictionary values);

	IReadOnlyList<IDecoder> FindItemsBy(IReadOnlyList<ComponentTypes> types);

	IReadOnlyList<IDecoder> GetAllItems();
}
