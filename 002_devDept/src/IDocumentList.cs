/*
 * Collection of IDocumentInfo items addressed by file name for removal, renaming and metadata
 * updates.
 */
using System.Collections.Generic;

internal interface IDocumentList<T0> where T0 : IDocumentInfo
{
	void Add(T0 value);
	void Clear();
	void RemoveByName(string fileName);
	void Rename(string fileName, string newName);
	void SetMetadata(string fileName, string value);
	System.Collections.Generic.IList<T0> GetItems();
	aht GetDetails();
}
