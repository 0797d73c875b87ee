/*
 * Keeps a set of uint indices as a vector of stamps. An index is a member when its slot equals the
 * current stamp, so Clear usually just advances the stamp instead of rewriting every slot. Mark
 * methods write the stamp plus an extra offset, and the bulk variants return how many slots they
 * newly set.
 */
#pragma warning disable

internal sealed class IndexPredicate : UIntHashSet {
    private uint stamp;
    private uint step;
    private UIntVector marks = new UIntVector ();
    /// <summary>
    /// Clear moves stamp from 0 to 1 here, so zero-filled slots, and slots reset by ClearIndex,
    /// never count as members.
    /// </summary>
    public IndexPredicate () {
        stamp = 0;
        step = 1;
        Clear ();
    }

    /// <summary>
    /// Empties marks and restores step but leaves stamp unchanged.
    /// </summary>
    public void Reset () {
        marks.Clear ();
        step = 1;
    }

    public bool IsMarked (uint index) {
        return marks.Reserve (index, 1);
    }

    /// <summary>
    /// Returns the slot count of marks, not the number of member indices.
    /// </summary>
    public uint CountMarked () {
        return marks.GetLength ();
    }

    public bool HasMarkedBefore (uint index) {
        return marks.PadWith (0, index);
    }

    /// <summary>
    /// step is exchanged for 1, and its old value becomes the increment. With step at 1, each Clear
    /// advances stamp by 1.
    /// </summary>
    public override void Clear () {
        uint increment = 1;
        ArrayFiller.Swap<uint>(ref step, ref increment);
        // The test guarantees stamp + increment ≤ uint.MaxValue. On wrap the stamp restarts at 1 and all
        // marks are zeroed, so stale marks cannot match.
        if (stamp < uint.MaxValue - increment + 1) {
            stamp += increment;
            return;
        }
        stamp = 1;
        VectorMath.Fill (0u, marks);
    }

    /// <summary>
    /// Writes stamp + startIndexForDuplicates. An offset of 0 makes index a member now, while a
    /// nonzero offset does not match Contains under the current stamp.
    /// </summary>
    public void MarkRange (uint index, uint startIndexForDuplicates) {
        marks.SetAt (index, stamp + startIndexForDuplicates);
    }

    public override void Add (uint index) {
        MarkRange (index, 0);
    }

    /// <summary>
    /// Walks active from startIndex up to endIndex, which the != loop must reach by counting up.
    /// Each value is shifted by marks' base offset. A value counts only when its slot did not
    /// already hold markValue, so repeats count once: {4, 7, 4} on fresh slots returns 2.
    /// </summary>
    public uint MarkSetAdding (uint startIndex, uint endIndex, uint startIndexForDuplicates, UIntVector active) {
        uint baseOffset = marks.GetBaseOffset ();
        uint markValue = stamp + startIndexForDuplicates;
        uint addedCount = 0;
        for (; startIndex != endIndex; startIndex++) {
            uint item = active.GetValueAt (startIndex);
            marks.GetLength ();
            if (marks.GetValueAt (baseOffset + active.GetValueAt (startIndex)) != markValue) {
                addedCount++;
            }
            marks.SetAt (baseOffset + active.GetValueAt (startIndex), markValue);
        }
        return addedCount;
    }

    public uint MarkArrayAdding (uint startIndex, uint endIndex, uint startIndexForDuplicates, uint[] active) {
        uint baseOffset = marks.GetBaseOffset ();
        uint markValue = stamp + startIndexForDuplicates;
        uint addedCount = 0;
        for (; startIndex != endIndex; startIndex++) {
            uint item = active[(int)startIndex];
            marks.GetLength ();
            if (marks.GetValueAt (baseOffset + active[(int)startIndex]) != markValue) {
                addedCount++;
            }
            marks.SetAt (baseOffset + active[(int)startIndex], markValue);
        }
        return addedCount;
    }

    public uint MarkSet (uint startIndex, uint endIndex, UIntVector active) {
        return MarkSetAdding (startIndex, endIndex, 0, active);
    }

    public uint MarkArray (uint startIndex, uint endIndex, uint[] active) {
        return MarkArrayAdding (startIndex, endIndex, 0, active);
    }

    public void ClearIndex (uint index) {
        marks.SetAt (index, 0);
    }

    /// <summary>
    /// Indices beyond the vector are reported as non-members rather than read.
    /// </summary>
    public override bool Contains (uint index) {
        return index < marks.GetLength () && marks[index] == stamp;
    }

}
