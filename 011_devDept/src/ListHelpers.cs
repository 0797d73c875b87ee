/*
 * Static list utilities: filling, in-place reversal, content swaps, copying, linear searches,
 * compaction and resizing for several element types. The search helpers feed the compaction
 * helpers, which keep unmatched entries at the front of a list and return the new logical end
 * without shrinking it. A nested comparer hashes pairs of unsigned values into a power-of-two
 * bucket range whose size it tracks itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class ListHelpers
{
    #region Method -> FillList

    /// <summary>
    /// Overwrites every existing slot with the same value and leaves the count unchanged, so an
    /// empty list stays empty.
    /// </summary>
    public static void FillList(List<CurveTypes.Segment> v, CurveTypes.Segment value)
    {
        for (int i = 0, last = v.Count; i != last; ++i) {
            v[i] = value;
        }
    }
    // End of Method FillList

    #endregion

    #region Method -> FillDoubleRange

    public static void FillDoubleRange(int first, int last,
                             List<double> v, uint value)
    {
        // Fills the half-open range [first, last), widening the unsigned value to double; first
        // must not be past last.
        for (; first != last; ++first) { v[first] = value; }
    }
    // End of Method FillDoubleRange

    #endregion

    #region Methods -> reverse and swap

    public static void RotateSwap(int first, int last, List<BulgedSegment> v)
    {
        // Reverses [first, last) in place. The pre-decrement makes last point at the final element
        // and stops the loop when the two indexes meet: with first 0 and last 4 it swaps 0 with 3,
        // then 1 with 2, and stops.
        while (first != last && first != --last)
        {
            SwapItemsStep(first, last, v);
            ++first;
        }
    }

    public static void SwapItemsStep(int first, int second, List<BulgedSegment> v)
    {
        SwapItems(first, second, v);
    }

    public static void SwapItems(int first, int second, List<BulgedSegment> v)
    {
        BulgedSegment tmp = v[first];
        v[first] = v[second];
        v[second] = tmp;
    }

    public static void SwapLongs(ref long a, ref long b)
    {
        long tmp = a;
        a = b;
        b = tmp;
    }

    public static void SwapContents(List<Link2> a, List<Link2> b)
    {
        // a is copied before it is cleared, otherwise its items would be lost before they reach b.
        List<Link2> tmp = new List<Link2>(a);
        a.Clear();
        a.AddRange(b);
        b.Clear();
        b.AddRange(tmp);
    }

    public static void SwapContents(List<Contour> a, List<Contour> b)
    {
        List<Contour> tmp = new List<Contour>(a);
        a.Clear();
        a.AddRange(b);
        b.Clear();
        b.AddRange(tmp);
    }

    public static void SwapContents(List<bool> a, List<bool> b)
    {
        List<bool> tmp = new List<bool>(a);
        a.Clear();
        a.AddRange(b);
        b.Clear();
        b.AddRange(tmp);
    }
    // End of Methods reverse and swap

    #endregion

    #region Methods -> copy

    public static int CopyRangeInto(int first, int last, List<double> source, int position, List<double> target)
    {
        // Each item goes in at position and moves later items right, so order is kept: with
        // position 2 and three items copied, the items sit at 2, 3 and 4 and the method returns 5,
        // the index after the last insert.
        for (int i = first; i < last; i++)
        {
            target.Insert(position, source[i]);
            position++;
        }
        return position;
    }

    public static void AppendRange(int unused, List<BulgedSegment> target, int first, int last, List<BulgedSegment> source)
    {
        for (int i = first; i < last; i++)
        {
            target.Add(source[i]);
        }
    }
    // End of Methods copy

    #endregion

    #region Methods -> find

    public static uint FindFirstGreater(uint first, uint last, List<uint> v, uint value)
    {
        // Stops at the first element strictly less than value: for [5, 3, 9], value 4 and range
        // 0..3 it returns 1. With no match the loop ends at last, which is returned when below
        // Count; uint.MaxValue comes back only when that index is at or past Count.
        for (; first != last; first++)
        {
            if (IsGreater(value, v[(int)first])) { break; }
        }
        if (first < v.Count) { return first; }
        return uint.MaxValue;
    }

    public static bool IsGreater(uint limit, uint value)
    {
        return value < limit;
    }

    public static uint FindFirstInRange(uint first, uint last, List<uint> v, uint low, uint high)
    {
        for (; first != last; first++)
        {
            // The range is half-open: low matches, high does not.
            if (IsInRange(low, high, v[(int)first])) { break; }
        }
        if (first >= v.Count) { return uint.MaxValue; }
        return first;
    }

    public static bool IsInRange(uint low, uint high, uint value)
    {
        return value >= low && value < high;
    }

    public static uint FindFirstMarked(uint first, uint last, List<uint> v, uint excluded, List<bool> marks)
    {
        for (; first != last; first++)
        {
            if (IsMarkedAt(v[(int)first], excluded, marks)) { break; }
        }
        // Returns last when no element in the range is marked.
        return first;
    }

    public static bool IsMarkedAt(uint index, uint excluded, List<bool> marks)
    {
        // The excluded index never counts as marked, whatever its flag says.
        return index != excluded && marks[(int)index];
    }

    public static uint FindFirstMarked(uint first, uint last, List<uint> v, List<bool> marks)
    {
        for (; first != last; first++)
        {
            if (IsMarkedAt(v[(int)first], marks)) { break; }
        }
        return first;
    }

    public static bool IsMarkedAt(uint index, List<bool> marks)
    {
        return marks[(int)index];
    }

    public static uint FindFirstPair(uint first, uint last, HashSet<Tuple<uint, uint>> pairs, List<Link2> links, Contour first_contour, Contour second_contour)
    {
        for (; first != last; first++)
        {
            // Returns last when no link in the range matches.
            if (IsPairMarked(pairs, links, first, first_contour, second_contour)) { break; }
        }
        return first;
    }

    public static bool IsPairMarked(HashSet<Tuple<uint, uint>> pairs, List<Link2> links, uint index, Contour first_contour, Contour second_contour)
    {
        Link2 link = links[(int)index];
        // A link matches only when its index pair is in the set and its point equals the origin of
        // the addressed segment in either contour.
        if (!pairs.Contains(new Tuple<uint, uint>(link.firstIndex, link.secondIndex)))
        {
            return false;
        }
        Vector2 first_origin = first_contour[AngleMath.WrapIndex(link.firstIndex, first_contour)].GetOrigin();
        if (Vector2.AreEqual(link.Point, first_origin))
        {
            return true;
        }
        Vector2 second_origin = second_contour[AngleMath.WrapIndex(link.secondIndex, second_contour)].GetOrigin();
        return Vector2.AreEqual(link.Point, second_origin);
    }
    // End of Methods find

    #endregion

    #region Methods -> compact

    public static uint CompactUnmarked(uint first, uint last, List<uint> v, uint excluded, List<bool> marks)
    {
        // Removes marked entries in the style of a remove-if. Writing starts at the first marked
        // entry, which gets overwritten. For [a, b, c, d] with b and d marked: write starts at 1,
        // c is copied there, d is skipped, and 2 is returned, leaving [a, c] in front. Slots from
        // the returned index on hold stale items, and the count is not changed.
        first = FindFirstMarked(first, last, v, excluded, marks);
        uint read = first;
        uint write = first;
        if (read != last)
        {
            while (++read != last)
            {
                if (!IsMarkedAt(v[(int)read], excluded, marks))
                {
                    v[(int)write] = v[(int)read];
                    write++;
                }
            }
        }
        return write;
    }

    public static uint CompactPairs(uint first, uint last, List<Link2> links, HashSet<Tuple<uint, uint>> pairs, Contour first_contour, Contour second_contour)
    {
        first = FindFirstPair(first, last, pairs, links, first_contour, second_contour);
        uint read = first;
        uint write = first;
        if (read != last)
        {
            // Unlike the other compact methods, reading starts at first itself, which is skipped
            // because it matched.
            for (; read < last; read++)
            {
                if (!IsPairMarked(pairs, links, read, first_contour, second_contour))
                {
                    links[(int)write] = links[(int)read];
                    write++;
                }
            }
        }
        return write;
    }

    public static uint CompactUnmarked(uint first, uint last, List<uint> v, List<bool> marks)
    {
        first = FindFirstMarked(first, last, v, marks);
        uint read = first;
        uint write = first;
        if (read != last)
        {
            while (++read != last)
            {
                if (!IsMarkedAt(v[(int)read], marks))
                {
                    v[(int)write] = v[(int)read];
                    write++;
                }
            }
        }
        return write;
    }
    // End of Methods compact

    #endregion

    #region Methods -> ResizeList

    public static void ResizeList(List<bool> v, int size, bool value)
    {
        Resize(v, size, value);
    }

    public static void ResizeList(List<double> v, int size, double value)
    {
        Resize(v, size, value);
    }

    public static void ResizeList(List<List<uint>> v, int size, List<uint> value)
    {
        Resize(v, size, value);
    }

    public static void ResizeList(List<BulgedSegment> v, int size, BulgedSegment value)
    {
        Resize(v, size, value);
    }

    public static void ResizeList(List<CurveTypes.Vertex> v, int size, CurveTypes.Vertex value)
    {
        Resize(v, size, value);
    }

    public static void ResizeList(List<CurveTypes.Segment> v, int size, CurveTypes.Segment value)
    {
        Resize(v, size, value);
    }

    private static void Resize<T>(List<T> v, int size, T value)
    {
        // Shrinking drops items from the end and growing pads with value. For the list-of-lists
        // overload every new slot holds the same list instance, so a change through one slot shows
        // in all of them.
        if (v.Count > size)
        {
            v.RemoveRange(size, v.Count - size);
            return;
        }
        for (int i = v.Count; i < size; i++)
        {
            v.Add(value);
        }
    }
    // End of Methods ResizeList

    #endregion

    #region Class CapacityCalculator

    public static class CapacityCalculator
    {
        public static int ComputeCapacity(int requested)
        {
            // Starts at 8 and doubles until it reaches the request, then subtracts one to give a
            // mask: a request of 20 goes 8, 16, 32 and returns 31, and any request of 8 or less
            // returns 7.
            int capacity = 8;
            while (capacity < requested && capacity < int.MaxValue)
            {
                capacity *= 2;
            }
            return capacity - 1;
        }
    }

    #endregion

    #region Class UintPairComparer

    /// <summary>
    /// Compares pairs by both items. Its hash codes are masked by BucketMask, so they depend on the
    /// current bucket size and change whenever Reset or ResizeIfNeeded changes it.
    /// </summary>
    public sealed class UintPairComparer : IEqualityComparer<Tuple<uint, uint>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int BucketMask;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int EntryCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int BucketCount;

        public UintPairComparer(int capacity = 8)
        {
            Reset(capacity);
        }

        public void Reset(int capacity)
        {
            // With the default capacity of 8 the mask is 7 and there are 8 buckets, so hash codes
            // fall in 0..7.
            BucketMask = CapacityCalculator.ComputeCapacity(capacity);
            BucketCount = BucketMask + 1;
            EntryCount = 0;
        }

        public bool Equals(Tuple<uint, uint> a, Tuple<uint, uint> b)
        {
            return a.Item1 == b.Item1 && a.Item2 == b.Item2;
        }

        public int GetHashCode(Tuple<uint, uint> pair)
        {
            uint hash = 0u;
            // With hash starting at 0, the first step leaves Item1 plus the constant. The second
            // step mixes Item2 with shifted copies of that result, and the unsigned sum wraps on
            // overflow.
            hash ^= pair.Item1 + 0x9E3779B9u + (hash << 6) + (hash >> 2);
            hash ^= pair.Item2 + 0x9E3779B9u + (hash << 6) + (hash >> 2);
            return (int)hash & BucketMask;
        }

        public bool ResizeIfNeeded()
        {
            // Grows only when entries outnumber buckets. Below 512 buckets the size grows
            // eightfold, from 8 to 64; from 512 on it doubles, from 512 to 1024. The mask stays
            // one less than the new count.
            if (1f < Convert.ToDouble(EntryCount) / Convert.ToDouble(BucketCount))
            {
                int size = BucketCount;
                if (size < 512) { size *= 8; }
                else { size *= 2; }
                BucketMask = size - 1;
                BucketCount = size;
                return true;
            }
            return false;
        }
    }

    #endregion
}
