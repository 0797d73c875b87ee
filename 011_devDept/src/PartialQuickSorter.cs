/*
 * Reorders an array of points in place. Sort does a full randomized quicksort by X and then Y,
 * using insertion sort for ranges under 32. PartialSort instead arranges the first count points by
 * repeated median splits: SplitSort places a median with SelectByX (X then Y) or SelectByY (Y then
 * X) and recurses into both halves on the other axis. The seed fixes the pivot choices, so the
 * same input and seed give the same order.
 */
using System;

#nullable disable
internal sealed class PartialQuickSorter
{
    private System.Random random;
    private TaggedPlanePoint[] points;

    private PartialQuickSorter(TaggedPlanePoint[] points, int seed)
    {
        this.points = points;
        this.random = new System.Random(seed);
    }

    /// <summary>
    /// An empty array gives QuickSort(0, -1), whose insertion loop never runs.
    /// </summary>
    public static void Sort(TaggedPlanePoint[] points, int seed) => new PartialQuickSorter(points, seed).QuickSort(0, points.Length - 1);

    /// <summary>
    /// Counts below 3 leave the array untouched. Otherwise the halves [0, half) and [half, count)
    /// are each split on Y first, with no median step over the whole range; for example, count = 10
    /// gives SplitSort(0,4) and SplitSort(5,9).
    /// </summary>
    public static void PartialSort(TaggedPlanePoint[] points, int count, int seed)
    {
        PartialQuickSorter sorter = new PartialQuickSorter(points, seed);
        int half = count >> 1;
        if (count - half < 2)
            return;
        if (half >= 2)
            sorter.SplitSort(0, half - 1, 1);
        int axis = 1;
        sorter.SplitSort(half, count - 1, axis);
    }

    private void QuickSort(int low, int high)
    {
        int first = low;
        int last = high;
        int length = high - low + 1;
        TaggedPlanePoint[] items = this.points;
        // Each item is shifted left past items with a larger X, or an equal X and larger Y.
        if (length < 32)
        {
            for (int current = low + 1; current <= high; ++current)
            {
                TaggedPlanePoint item = items[current];
                int position;
                for (position = current - 1; position >= low && (items[position].X > item.X || (items[position].X == item.X && items[position].Y > item.Y)); --position)
                    items[position + 1] = items[position];
                items[position + 1] = item;
            }
        }
        else
        {
            // Random.Next(low, high) excludes high, so the pivot comes from low..high-1. Its key
            // is copied before any swap moves the item.
            int pivot = this.random.Next(low, high);
            double pivotX = items[pivot].X;
            double pivotY = items[pivot].Y;
            --low;
            ++high;
            // low moves right past keys below the pivot and high moves left past keys above it;
            // out-of-place pairs are swapped until the two indices cross.
            do
            {
                do
                {
                    ++low;
                }
                while (low <= high && (items[low].X < pivotX || (items[low].X == pivotX && items[low].Y < pivotY)));
                do
                {
                    --high;
                }
                while (low <= high && (items[high].X > pivotX || (items[high].X == pivotX && items[high].Y > pivotY)));
                if (low < high)
                {
                    TaggedPlanePoint swap = items[low];
                    items[low] = items[high];
                    items[high] = swap;
                }
            }
            while (low < high);
            if (low > first)
                this.QuickSort(first, low);
            if (last <= high + 1)
                return;
            this.QuickSort(high + 1, last);
        }
    }

    /// <summary>
    /// Places the median of low..high on the given axis (0 for X, 1 for Y) at low + half, then
    /// recurses into each side of 2 or more items on the other axis; ranges of 3 or fewer always
    /// use X. For example, (0,4) on Y puts the Y median at 2, then selects by X in (0,1) and (2,4).
    /// </summary>
    private void SplitSort(int low, int high, int axis)
    {
        int length = high - low + 1;
        int half = length >> 1;
        if (length <= 3)
            axis = 0;
        if (axis == 0)
            this.SelectByX(low, high, low + half);
        else
            this.SelectByY(low, high, low + half);
        if (length - half < 2)
            return;
        if (half >= 2)
            this.SplitSort(low, low + half - 1, 1 - axis);
        int nextAxis = 1 - axis;
        this.SplitSort(low + half, high, nextAxis);
    }

    /// <summary>
    /// Partitions as QuickSort does but only continues toward target; a two-item range is simply
    /// put in order.
    /// </summary>
    private void SelectByX(int low, int high, int target)
    {
        int length = high - low + 1;
        int first = low;
        int last = high;
        TaggedPlanePoint[] items = this.points;
        if (length == 2)
        {
            if (items[low].X <= items[high].X && (items[low].X != items[high].X || items[low].Y <= items[high].Y))
                return;
            TaggedPlanePoint swap = items[high];
            items[high] = items[low];
            items[low] = swap;
        }
        else
        {
            int pivot = this.random.Next(low, high);
            double pivotX = items[pivot].X;
            double pivotY = items[pivot].Y;
            --low;
            ++high;
            do
            {
                do
                {
                    ++low;
                }
                while (low <= high && (items[low].X < pivotX || (items[low].X == pivotX && items[low].Y < pivotY)));
                do
                {
                    --high;
                }
                while (low <= high && (items[high].X > pivotX || (items[high].X == pivotX && items[high].Y > pivotY)));
                if (low < high)
                {
                    TaggedPlanePoint swap = items[low];
                    items[low] = items[high];
                    items[high] = swap;
                }
            }
            while (low < high);
            // The recursion only descends into a side that can still hold target.
            if (low > target)
                this.SelectByX(first, low - 1, target);
            if (high >= target)
                return;
            this.SelectByX(high + 1, last, target);
        }
    }

    /// <summary>
    /// Same selection with Y as the main key and X breaking ties.
    /// </summary>
    private void SelectByY(int low, int high, int target)
    {
        int length = high - low + 1;
        int first = low;
        int last = high;
        TaggedPlanePoint[] items = this.points;
        if (length == 2)
        {
            if (items[low].Y <= items[high].Y && (items[low].Y != items[high].Y || items[low].X <= items[high].X))
                return;
            TaggedPlanePoint swap = items[high];
            items[high] = items[low];
            items[low] = swap;
        }
        else
        {
            int pivot = this.random.Next(low, high);
            double pivotY = items[pivot].Y;
            double pivotX = items[pivot].X;
            --low;
            ++high;
            do
            {
                do
                {
                    ++low;
                }
                while (low <= high && (items[low].Y < pivotY || (items[low].Y == pivotY && items[low].X < pivotX)));
                do
                {
                    --high;
                }
                while (low <= high && (items[high].Y > pivotY || (items[high].Y == pivotY && items[high].X > pivotX)));
                if (low < high)
                {
                    TaggedPlanePoint swap = items[low];
                    items[low] = items[high];
                    items[high] = swap;
                }
            }
            while (low < high);
            if (low > target)
                this.SelectByY(first, low - 1, target);
            if (high >= target)
                return;
            this.SelectByY(high + 1, last, target);
        }
    }
}
