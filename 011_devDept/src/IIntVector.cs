/*
 * Represents a window of ints over a GrowableArray, given by an offset into that storage and a
 * count of visible elements. Copy construction, AssignFrom and Slice share the storage object
 * instead of copying it, so a write through one vector shows through every vector that shares it.
 * Appends write just past the window and advance count only when the storage reports success, and
 * growth is delegated to the storage's EnsureCapacity. GetAt and SetAt are relative to offset,
 * while the indexer uses raw storage positions, which is why First and Last add the offset
 * themselves.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class IIntVector {
    /// <summary>
    /// The visible window is storage positions [offset, offset + count).
    /// </summary>
    uint count = 0u, offset = 0u;
    GrowableArray<int> storage = new GrowableArray<int>();

    public IIntVector(IIntVector other) {
        storage = other.storage;
        count = other.count;
        offset = other.offset;
    }

    /// <summary>
    /// start is relative to source's offset, so slicing a slice adds the offsets: offset 4 with
    /// start 3 begins at storage position 7. length is not checked against source's size.
    /// </summary>
    public IIntVector(IIntVector source, uint start, uint length) {
        storage = source.storage;
        count = length;
        offset = source.offset + start;
    }

    public IIntVector() {
        storage = new GrowableArray<int>();
        count = 0;
        offset = 0;
    }

    /// <summary>
    /// count is clamped to what the storage actually allocated, so a partial allocation gives a
    /// shorter vector rather than one that reaches past capacity.
    /// </summary>
    public IIntVector(uint size) {
        storage = new GrowableArray<int>(size);
        count = size;
        offset = 0;
        
        if (storage.Capacity() < size) {
            count = storage.Capacity();
        }
    }

    public IIntVector(uint size, int value) {
        storage = new GrowableArray<int>(size, value);
        count = size;
        offset = 0;
        
        if (storage.Capacity() < size) {
            count = storage.Capacity();
        }
    }

    public void SetAt(uint index, int value) {
        storage.SetAt(index + offset, value);
    }

    public uint GetOffset() {
        return offset;
    }

    public uint GetStartIndex() {
        return offset;
    }

    public uint GetBegin() {
        return GetStartIndex();
    }

    public uint GetEnd() {
        return offset + count;
    }

    public uint GetLimit() {
        return GetEnd();
    }

    public int Fill(int value) {
        for (uint index = 0; index < Size(); index++) {
            storage.TryAppend(offset + index, value);
        }
        
        return value;
    }

    public IIntVector AssignFrom(IIntVector other) {
        CopyStateFrom(other);
        return this;
    }

    public void CopyStateFrom(IIntVector other) {
        storage = other.storage;
        offset = other.offset;
        count = other.count;
    }

    /// <summary>
    /// Returns true at once for self-assignment. When both vectors already share storage, other's
    /// offset and count are adopted first. The vector is then emptied, resized to other's size and
    /// filled element by element through the offset-relative GetAt and SetAt. A false result means
    /// Resize could not reach that size, and then nothing is copied.
    /// </summary>
    public bool TryCopyFrom(IIntVector other) {
        bool success = true;
        
        if (this == other) {
            return success;
        }
        
        if (storage == other.storage) {
            CopyStateFrom(other);
        }
        
        Reset();
        
        if (!other.IsEmpty()) {
            success = Resize(other.Size());
            if (success) {
                for (uint index = 0; index < other.Size(); index++) {
                    SetAt(index, other.GetAt(index));
                }
            }
        }
        
        return success;
    }

    public int GetAt(uint index) {
        if (offset != 0) {
            return storage[offset + index];
        }
        
        return storage[index];
    }

    public int First() {
        return this[GetStartIndex()];
    }

    public int Last() {
        return this[GetEnd() - 1];
    }

    public uint GetLength() {
        return count;
    }

    public uint Size() {
        return count;
    }
    public bool IsEmpty() {
        return Size() == 0;
    }

    public uint GetCapacity() {
        return storage.Length();
    }

    public bool TryAppend(int value) {
        bool appended = storage.TryAppend(offset + count, value);
        if (appended) {
            count += 1;
        }
        
        return appended;
    }

    public bool TryAppend(int first, int second) {
        bool appended = storage.TryAppend(offset + count, first, second);
        if (appended) {
            count += 2;
        }
        
        return appended;
    }

    public bool TryAppend(int first, int second, int third) {
        bool appended = storage.TryAppend(offset + count, first, second, third);
        if (appended) {
            count += 3;
        }
        
        return appended;
    }

    public bool TryAppend(int first, int second, int third, int fourth) {
        bool appended = storage.TryAppend(offset + count, first, second, third, fourth);
        if (appended) {
            count += 4;
        }
        
        return appended;
    }

    /// <summary>
    /// Storage is asked for room with growth 2 before ResizeFill writes extra copies of value at
    /// the tail. If that capacity cannot be reached, count is left unchanged and false is returned.
    /// </summary>
    public bool TryExtend(int value, uint extra) {
        bool success = EnsureCapacity(Size() + extra, 2);
        
        if (success) {
            ResizeFill(Size() + extra, value);
        }
        
        return success;
    }

    public bool TryAppendSegment(IIntVector source, bool copy) {
        if (copy) {
            return VectorKernels.AppendCopy(source, this);
        }
        
        storage = source.storage;
        count++;
        
        return true;
    }

    public void RemoveLast() {
        if (count > 0) {
            count--;
        }
    }

    /// <summary>
    /// Removes amount elements from the end and clamps at zero: count 5 with amount 7 leaves 0.
    /// </summary>
    public void Truncate(uint amount) {
        if (count > amount) {
            count -= amount;
        } else {
            count = 0;
        }
    }

    /// <summary>
    /// Capacity is measured from offset, so storage is asked for offset + capacity slots while
    /// keeping the offset + count live ones. The result re-reads the storage length, so it is false
    /// when storage could not grow far enough.
    /// </summary>
    public bool EnsureCapacity(uint capacity, uint growth) {
        if (capacity > GetCapacity()) {
            storage.EnsureCapacity(offset + capacity, offset + count, growth);
        }

        return GetCapacity() >= capacity;
    }

    /// <summary>
    /// count becomes size when capacity allows, after trying to grow with growth 1, and otherwise
    /// becomes the capacity reached. For capacity 8 and a size of 10 that cannot grow, count is 8
    /// and the result is false.
    /// </summary>
    public bool Resize(uint size) {
        if (size > GetCapacity()) {
            EnsureCapacity(size, 1);
        }
        
        count = Math.Min(size, Convert.ToUInt32(GetCapacity()));
        
        return count == size;
    }

    /// <summary>
    /// Only the newly exposed tail is filled, from storage position offset + oldSize for size -
    /// oldSize elements. Shrinking or a failed resize writes nothing.
    /// </summary>
    public bool ResizeFill(uint size, int value) {
        uint oldSize = Size();
        
        bool resized = Resize(size);
        uint start = GetStartIndex();
        
        if (resized && size > oldSize) {
            VectorMath.FillRange(value, start + oldSize, this, size - oldSize);
        }
        
        return resized;
    }

    /// <summary>
    /// Reset keeps storage and offset and only empties the window. Clear replaces the storage with
    /// a fresh empty array, which detaches this vector from any storage it shared.
    /// </summary>
    public void Reset() {
        count = 0;
    }

    public void Clear() {
        CopyStateFrom(new IIntVector());
    }

    /// <summary>
    /// Unlike GetAt and SetAt, the indexer ignores offset and addresses storage positions directly.
    /// </summary>
    [IndexerName("Element")]
    public int this[uint index] {
        get { return storage[index]; }
        set { storage[index] = value; }
    }

    public IIntVector Slice(uint start, uint length) {
        return new IIntVector(this, start, length);
    }

    public void SwapElements(uint first, uint second) {
        storage.SortRange(first, second);
    }

    protected GrowableArray<int> GetStorage() {
        return storage;
    }

    public uint GetBaseOffset() {
        return offset;
    }

    public override string ToString() {
        return $"{count}";
    }
}
