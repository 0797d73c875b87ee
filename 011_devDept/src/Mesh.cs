/*
 * Builds an IndexPair from a ParameterBlock by calling IndexReader.ReadMappedIndices twice with
 * the default ElementKind.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;



internal sealed class IndexPair
{
	public IndexPair(IList<int> first, IList<int> second)
	{

	}

	public static IndexPair FromSource(ParameterBlock source)
	{
		return new IndexPair(IndexReader.ReadMappedIndices(source, default(ElementKind)), IndexReader.ReadMappedIndices(source, default(ElementKind)));
	}
}

