using System;
using System.Linq;
using System.Collections;

class IndexList
{
    public IndexList(int a, System.Collections.Generic.IList<int> b)
    {
    }

    public static IndexList Read(ParameterBlock block)
    {
        return new IndexList(block.GetSource().ReadAlignedInt(), IndexReader.ReadMaskedIndices(block, ElementKind.yng));
    }


}
