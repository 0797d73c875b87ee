/*
 * Read takes a pair value, then a one-byte count that must lie in 0..24, then two masked index
 * lists read as triangle lists, in that fixed order, and builds a block from them.
 */
using System;
using System.Collections.Generic;

internal sealed class IndexedBlock2
{
	public IndexedBlock2(ZpPair materialValue, int sm, IList<int> materialFaces, IList<int> materialVertices)
	{
	}

	public static IndexedBlock2 Read(ParameterBlock execReader)
	{
		ZpPair materialValue = ZpPair.FromSource(execReader);
		int num = execReader.GetSource().ReadAlignedByte();
		// A count outside 0..24 stops the read with an ArgumentException that includes the value.
		if (num < 0 || num > 24)
		{
			throw new ArgumentException(StringResources.GetString(923152307) + num.ToString());
		}
		IList<int> materialFaces = IndexReader.ReadMaskedIndices(execReader, ElementKind.TriangleList);
		IList<int> materialVertices = IndexReader.ReadMaskedIndices(execReader, ElementKind.TriangleList);
		return new IndexedBlock2(materialValue, num, materialFaces, materialVertices);
	}
}
