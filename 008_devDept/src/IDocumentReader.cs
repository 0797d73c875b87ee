/*
 * Reader interface returning vectors, a name, a table, a filter, a range, a layout and per-index
 * values. Each TryGet method reports success as a bool and passes the list out, and each has an
 * overload that also takes an int-to-nullable-int map.
 */
using System.Collections.Generic;
using System;
using RawGeometry;

internal interface IFontDocumentReader
{
	ComponentTypes GetVectorA();

	ComponentTypes GetVectorB();

	ComponentTypes GetVectorC();

	nm GetName();

	BlockData GetTable();

	Catalog GetFilter();

	bzl GetRange();

	cdv GetLayout();

	double GetWeightA(int index);

	double GetWeightB(int index);

	PdfRectangle GetItem(int index);

	Vector2D GetEntry(int index);

	Vector2D FindEntry(int key);

	bool TryGetList(int index, out IReadOnlyList<ContentElement> elements);

	bool TryGetList(int index, Func<int, int?> map, out IReadOnlyList<ContentElement> elements);

	bool TryGetRange(int index, out IReadOnlyList<ContentElement> elements);

	bool TryGetRange(int index, Func<int, int?> map, out IReadOnlyList<ContentElement> elements);
}
