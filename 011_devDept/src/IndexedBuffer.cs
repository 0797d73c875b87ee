using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

internal sealed class IndexedBuffer
{
    public UIntVector Primary = new UIntVector();
    public UIntVector Secondary = new UIntVector();

    public IndexedBuffer()
    {
        Reset();
    }

    public void AppendPair(UIntVector primary, UIntVector secondary)
    {
        Secondary.CopyStateFrom(secondary);
        Primary.CopyStateFrom(primary);
    }

    public void Reset()
    {
        Primary.Clear();
        Secondary.Clear();

        Primary.Append( 0 );
    }

    public uint GetLastIndex()
    {
        if (Primary.GetLength() <= 0)
            return 0;

        return Primary.GetLength() - 1;
    }

    public UIntVector Lookup(uint iCurve, ref System.Tuple<uint, uint> cPointFirstIndex)
    {
        uint offset = Secondary.GetBaseOffset();
        uint curveIndex = Primary.GetBaseOffset() + iCurve;

        // Primary holds prefix offsets into Secondary. Entry i and i+1 bound list i as a half-open
        // range, which is why Reset seeds Primary with a leading 0.
        cPointFirstIndex = new System.Tuple<uint, uint>(offset + Primary.GetValueAt(curveIndex), offset + Primary.GetValueAt(curveIndex + 1));

        return Secondary;
    }

    public uint GetRangeLength(uint iListIndex)
    {
        System.Tuple<uint, uint> cPointFirstIndex = new System.Tuple<uint, uint>(0, 0);
        UIntVector arrControlPoints = Lookup(iListIndex, ref cPointFirstIndex);
        return (cPointFirstIndex.Item2 - cPointFirstIndex.Item1);
    }

    /// <summary>
    /// Turns prefix offsets into per-list lengths. For example Primary [0,3,5] becomes differences
    /// [0,3,2], is rotated to [3,2,0] and has its last element removed, leaving [3,2].
    /// </summary>
    public void CopyInto(UIntVector arrFrom)
    {
        arrFrom.Clear();
        arrFrom.Resize(Primary.GetLength());
        ArrayFiller.AdjacentDifference(Primary.GetBaseOffset(), Primary.GetEndOffset(), Primary, arrFrom.GetBaseOffset(), arrFrom);
        ArrayFiller.Rotate(arrFrom.GetBaseOffset(), arrFrom.GetBaseOffset() + 1, arrFrom.GetEndOffset(), arrFrom);
        arrFrom.RemoveLast();
    }

    public void Extract(uint iMaster, UIntVector arrMaster)
    {
        System.Tuple<uint, uint> cPointFirstIndex = new System.Tuple<uint, uint>(0, 0);
        UIntVector arrControlPoints = Lookup(iMaster, ref cPointFirstIndex);
        ArrayFiller.CopyRange(cPointFirstIndex.Item1, cPointFirstIndex.Item2, arrControlPoints, arrMaster.GetBaseOffset(), arrMaster);
    }
}
