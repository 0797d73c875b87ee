/*
 * Orders records greedily by how many other records each one relates to, using tolerance-widened
 * interval relations between their bounds on X and Y. The constructor chooses the pairwise
 * predicate once, from the mode and the strict flag. Order builds an adjacency list per record
 * index with that predicate. It then repeatedly removes the index with the longest list, drops
 * that index from every other list, gives the record the next level and yields it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class IntervalGraphBuilder : INodeMapper
{
    /// <summary>
    /// Chooses the predicate the constructor installs: Forward tests X first, Backward tests Y
    /// first, and Overlap, through the default branch, accepts a qualifying relation on either
    /// axis.
    /// </summary>
    public enum OverlapMode
    {
        Overlap,
        Backward,
        Forward
    }

    /// <summary>
    /// Labels returned by the two position helpers. None means no test matched. On Y the labels are
    /// flipped relative to X, as described at GetY_RelativePosition.
    /// </summary>
    public enum AllenRelation
    {
        None,
        Before,
        Meets,
        Overlaps,
        Starts,
        During,
        Finishes,
        After,
        MetBy,
        OverlappedBy,
        StartedBy,
        Contains,
        FinishedBy,
        Equal
    }

    private readonly bool useAutomatic;
    private readonly OverlapMode preferedAlgorithm;
    private readonly double tolerance;
    /// <summary>
    /// Called as (a, b, tolerance). It is not symmetric, so a→b and b→a are evaluated separately.
    /// </summary>
    private readonly Func<ResourceRecord, ResourceRecord, double, bool> areCoincident;


    /// <summary>
    /// Shared instance with tolerance 5, Forward mode and the strict flag on, matching the
    /// constructor defaults.
    /// </summary>
    private static readonly IntervalGraphBuilder defaultgrouping = new IntervalGraphBuilder(5, OverlapMode.Forward, true);

    public static IntervalGraphBuilder GetDefault()
    {
        return defaultgrouping;
    }

    /// <summary>
    /// When true, every predicate also accepts a pair whose a has a strictly lower average element
    /// layer than b.
    /// </summary>
    public bool IsStrictMode()
    {
        return useAutomatic;
    }

    public OverlapMode GetMode()
    {

        return preferedAlgorithm;
    }

    public double GetTolerance()
    {
        return tolerance;
    }

    /// <summary>
    /// Any mode other than Forward or Backward, including Overlap, takes the default branch. The
    /// XY_Z_IsValid clause is joined with || and comes second, so it is evaluated only for pairs
    /// the axis test rejects.
    /// </summary>
    public IntervalGraphBuilder(double tolerance = 5, OverlapMode algorith = OverlapMode.Forward, bool useAutomatic = true)
    {
        this.tolerance = tolerance;
        this.preferedAlgorithm = algorith;
        this.useAutomatic = useAutomatic;
        switch (GetMode())
        {
            case OverlapMode.Forward:
               if (IsStrictMode())
                {
                    this.areCoincident = (a, b, c) => X_CoincidentIsValid(a, b, c) || XY_Z_IsValid(a, b);
                }
                else
                {
                    this.areCoincident = X_CoincidentIsValid;
                }
                break;
            case OverlapMode.Backward:
                if (IsStrictMode())
                {
                    this.areCoincident = (a, b, c) => Y_CoincidentIsValid(a, b, c) || XY_Z_IsValid(a, b);
                }
                else
                {
                    this.areCoincident = Y_CoincidentIsValid;
                }
                break;
            default:
                if (IsStrictMode())
                {
                    this.areCoincident = (a, b, c) => X_Or_Y_CoincidentIsValid(a, b, c) || XY_Z_IsValid(a, b);
                }
                else
                {
                    this.areCoincident = X_Or_Y_CoincidentIsValid;
                }
                break;
        }
    }

    /// <summary>
    /// An iterator, so nothing runs, not even building the dictionary, until enumeration starts.
    /// SetLevel is applied to each record as it is yielded, giving levels 0, 1, 2 and so on. Each
    /// index is yielded exactly once, and empty input yields nothing. Example: if 0 relates to 1
    /// and 2, and 1 relates to 2, the counts are 2, 1, 0 and the order is 0, 1, 2.
    /// </summary>
    public IEnumerable<ResourceRecord> Order(IReadOnlyList<ResourceRecord> points)
    {
        var dictionaty = PointCoincidenceDictionary(points, this.GetTolerance());
        var count = 0;
        while (dictionaty.Count > 0)
        {
            // Counts are recomputed on every pass, so the total work grows with the square of the
            // record count. Ties go to whichever key the dictionary enumerates first.
            var maxElementCount = dictionaty.Max(x => x.Value.Count);
            var maximumBucket = dictionaty.FirstOrDefault(x => x.Value.Count == maxElementCount);
            dictionaty.Remove(maximumBucket.Key);
            var bucketIndex = maximumBucket.Key;
            // Removing the chosen index from the other lists lowers their counts, so later choices
            // reflect only the records that remain.
            foreach (var item in dictionaty)
            {
                item.Value.Remove(bucketIndex);
            }

            var point = points[bucketIndex];
            point.SetLevel(count++);
            yield return point;

        }
    }

    /// <summary>
    /// Keys 0..Count-1 each map to the indices j for which areCoincident(points[i], points[j])
    /// holds. Self-pairs are skipped, and every ordered pair is tested, for Count*(Count-1)
    /// predicate calls.
    /// </summary>
    private Dictionary<int, List<int>> PointCoincidenceDictionary(IReadOnlyList<ResourceRecord> points, double tolerance)
    {
        var dictionaty = new Dictionary<int, List<int>>();
        for (int i = 0; i < points.Count; i++)
        {
            dictionaty.Add(i, new List<int>());
        }

        for (int i = 0; i < points.Count; i++)
        {
            var a = points[i];
            for (int j = 0; j < points.Count; j++)
            {
                if (i != j)
                {
                    var b = points[j];
                    if (areCoincident(a, b, tolerance))
                    {
                        dictionaty[i].Add(j);
                    }
                }
            }
        }

        return dictionaty;
    }

    /// <summary>
    /// Flattens each record through two item levels to its elements and compares the mean GetLayer
    /// values. Equal means return false.
    /// </summary>
    private static bool XY_Z_IsValid(ResourceRecord a, ResourceRecord b)
    {
        var averageA = a.GetItems().SelectMany(x => x.GetItems()).SelectMany(x => x.GetElements()).Average(x => x.GetLayer());
        var averageB = b.GetItems().SelectMany(x => x.GetItems()).SelectMany(x => x.GetElements()).Average(x => x.GetLayer());
        return averageA < averageB;
    }

    /// <summary>
    /// Accepts when either axis reports Before, Meets or Overlaps. Because the Y labels are
    /// flipped, the Y half reads differently in space from the X half.
    /// </summary>
    private static bool X_Or_Y_CoincidentIsValid(ResourceRecord a, ResourceRecord b, double tolerance)
    {
        var x_relativePosition = GetX_RelativePosition(a, b, tolerance);
        var y_relativePosition = GetY_RelativePosition(a, b, tolerance);

        return x_relativePosition == AllenRelation.Before || y_relativePosition == AllenRelation.Before
            || x_relativePosition == AllenRelation.Meets || y_relativePosition == AllenRelation.Meets
            || x_relativePosition == AllenRelation.Overlaps || y_relativePosition == AllenRelation.Overlaps;
    }

    /// <summary>
    /// Accepts when X is Before or Meets; or when X is Overlaps and Y is Before, Meets or Overlaps;
    /// or, through the last clause, when Y is one of those three and X is anything except None,
    /// After or MetBy.
    /// </summary>
    private static bool X_CoincidentIsValid(ResourceRecord a, ResourceRecord b, double tolerance) 
    {
        var x_relativePosition = GetX_RelativePosition(a, b, tolerance);
        var y_relativePosition = GetY_RelativePosition(a, b, tolerance);


        if (x_relativePosition == AllenRelation.Before || x_relativePosition == AllenRelation.Meets)
        {
            return true;
        }
        else if (x_relativePosition == AllenRelation.Overlaps && (y_relativePosition == AllenRelation.Before || y_relativePosition == AllenRelation.Meets || y_relativePosition == AllenRelation.Overlaps))
        {
            return true;
        }

        return (y_relativePosition == AllenRelation.Before || y_relativePosition == AllenRelation.Meets || y_relativePosition == AllenRelation.Overlaps)
            && (x_relativePosition == AllenRelation.Before || x_relativePosition == AllenRelation.Meets || x_relativePosition == AllenRelation.Overlaps
                || x_relativePosition == AllenRelation.Starts || x_relativePosition == AllenRelation.FinishedBy || x_relativePosition == AllenRelation.Equal
                || x_relativePosition == AllenRelation.During || x_relativePosition == AllenRelation.Contains || x_relativePosition == AllenRelation.Finishes
                || x_relativePosition == AllenRelation.StartedBy || x_relativePosition == AllenRelation.OverlappedBy);
    }

    /// <summary>
    /// Mirrors X_CoincidentIsValid with the roles of the X and Y relations swapped.
    /// </summary>
    private static bool Y_CoincidentIsValid(ResourceRecord a, ResourceRecord b, double tolerance)
    {
        var x_relativePosition = GetX_RelativePosition(a, b, tolerance);
        var y_relativePosition = GetY_RelativePosition(a, b, tolerance);

        if (y_relativePosition == AllenRelation.Before || y_relativePosition == AllenRelation.Meets)
        {
            return true;
        }
        else if (y_relativePosition == AllenRelation.Overlaps && (x_relativePosition == AllenRelation.Before || x_relativePosition == AllenRelation.Meets || x_relativePosition == AllenRelation.Overlaps))
        {
            return true;
        }

        return (x_relativePosition == AllenRelation.Before || x_relativePosition == AllenRelation.Meets || x_relativePosition == AllenRelation.Overlaps)
            && (y_relativePosition == AllenRelation.Before || y_relativePosition == AllenRelation.Meets || y_relativePosition == AllenRelation.Overlaps
                || y_relativePosition == AllenRelation.Starts || y_relativePosition == AllenRelation.FinishedBy || y_relativePosition == AllenRelation.Equal
                || y_relativePosition == AllenRelation.During || y_relativePosition == AllenRelation.Contains || y_relativePosition == AllenRelation.Finishes
                || y_relativePosition == AllenRelation.StartedBy || y_relativePosition == AllenRelation.OverlappedBy);
    }

    /// <summary>
    /// Relates a's X extent to b's, with tolerance widening b's edges. Example with tolerance 5 and
    /// b.MinX 10: a.MaxX 3 gives Before (3 &lt; 5), and a.MaxX 6 gives Meets (5 &lt;= 6 &lt;= 15).
    /// </summary>
    private static AllenRelation GetX_RelativePosition(ResourceRecord a, ResourceRecord b, double tolerance)
    {
        // Tests run in order and the first match wins, so each later test sees only the cases
        // every earlier test rejected.
        if (a.GetBounds().GetMaxX() < b.GetBounds().GetMinX() - tolerance)
        {
            return AllenRelation.Before;
        }

        if (a.GetBounds().GetMinX() > b.GetBounds().GetMaxX() + tolerance)
        {
            return AllenRelation.After;
        }

        if (b.GetBounds().GetMinX() - tolerance <= a.GetBounds().GetMaxX() && a.GetBounds().GetMaxX() <= b.GetBounds().GetMinX() + tolerance)
        {
            return AllenRelation.Meets;
        }

        if (b.GetBounds().GetMinX() - tolerance > a.GetBounds().GetMaxX() && a.GetBounds().GetMaxX() > b.GetBounds().GetMinX() + tolerance)
        {
            return AllenRelation.MetBy;
        }

        // Example with tolerance 2: a [0,15] and b [10,30] fail Meets (15 > 12) and then pass
        // here, because 0 < 8, 12 < 15 and 15 < 28.
        if (a.GetBounds().GetMinX() < b.GetBounds().GetMinX() - tolerance && b.GetBounds().GetMinX() + tolerance < a.GetBounds().GetMaxX() && a.GetBounds().GetMaxX() < b.GetBounds().GetMaxX() - tolerance)
        {
            return AllenRelation.Overlaps;
        }

        if (a.GetBounds().GetMinX() >= b.GetBounds().GetMinX() - tolerance && b.GetBounds().GetMinX() + tolerance >= a.GetBounds().GetMaxX() && a.GetBounds().GetMaxX() >= b.GetBounds().GetMaxX() - tolerance)
        {
            return AllenRelation.OverlappedBy;
        }

        if (b.GetBounds().GetMinX() - tolerance <= a.GetBounds().GetMinX() && a.GetBounds().GetMinX() <= b.GetBounds().GetMinX() + tolerance)
        {
            if (a.GetBounds().GetMaxX() < b.GetBounds().GetMaxX() - tolerance)
            {
                return AllenRelation.Starts;
            }
        }

        if (b.GetBounds().GetMinX() - tolerance > a.GetBounds().GetMinX() && a.GetBounds().GetMinX() > b.GetBounds().GetMinX() + tolerance)
        {
            if (a.GetBounds().GetMaxX() >= b.GetBounds().GetMaxX() - tolerance)
            {
                return AllenRelation.StartedBy;
            }
        }

        if (a.GetBounds().GetMinX() > b.GetBounds().GetMinX() + tolerance)
        {
            if (a.GetBounds().GetMaxX() < b.GetBounds().GetMaxX() - tolerance)
            {
                return AllenRelation.During;
            }
        }

        // Example with tolerance 5: a [0,18] and b [10,20] fall through every earlier test and
        // land here as Contains, since 0 <= 15 and 18 >= 15.
        if (a.GetBounds().GetMinX() <= b.GetBounds().GetMinX() + tolerance)
        {
            if (a.GetBounds().GetMaxX() >= b.GetBounds().GetMaxX() - tolerance)
            {
                return AllenRelation.Contains;
            }
        }

        if (a.GetBounds().GetMinX() > b.GetBounds().GetMinX() + tolerance)
        {
            if (b.GetBounds().GetMaxX() - tolerance <= a.GetBounds().GetMaxX() && a.GetBounds().GetMaxX() <= b.GetBounds().GetMaxX() + tolerance)
            {
                return AllenRelation.Finishes;
            }
        }

        if (a.GetBounds().GetMinX() <= b.GetBounds().GetMinX() + tolerance)
        {
            if (b.GetBounds().GetMaxX() - tolerance > a.GetBounds().GetMaxX() && a.GetBounds().GetMaxX() > b.GetBounds().GetMaxX() + tolerance)
            {
                return AllenRelation.FinishedBy;
            }
        }

        if (b.GetBounds().GetMinX() - tolerance <= a.GetBounds().GetMinX() && a.GetBounds().GetMinX() <= b.GetBounds().GetMinX() + tolerance)
        {
            if (b.GetBounds().GetMaxX() - tolerance <= a.GetBounds().GetMaxX() && a.GetBounds().GetMaxX() <= b.GetBounds().GetMaxX() + tolerance)
            {
                return AllenRelation.Equal;
            }
        }

        // Returned when none of the tolerance-widened tests matched.
        return AllenRelation.None;
    }

    /// <summary>
    /// Runs the same tests as the X version on the Y bounds, but each label is swapped for its
    /// converse: Before/After, Meets/MetBy, Overlaps/OverlappedBy, Starts/StartedBy,
    /// During/Contains and Finishes/FinishedBy. So a lying below b by more than the tolerance
    /// yields After, and a lying above b yields Before.
    /// </summary>
    private static AllenRelation GetY_RelativePosition(ResourceRecord a, ResourceRecord b, double tolerance)
    {
        if (a.GetBounds().GetMaxY() < b.GetBounds().GetMinY() - tolerance)
        {
            return AllenRelation.After;
        }

        if (a.GetBounds().GetMinY() > b.GetBounds().GetMaxY() + tolerance)
        {
            return AllenRelation.Before;
        }

        if (b.GetBounds().GetMinY() - tolerance <= a.GetBounds().GetMaxY() && a.GetBounds().GetMaxY() <= b.GetBounds().GetMinY() + tolerance)
        {
            return AllenRelation.MetBy;
        }

        if (b.GetBounds().GetMinY() - tolerance > a.GetBounds().GetMaxY() && a.GetBounds().GetMaxY() > b.GetBounds().GetMinY() + tolerance)
        {
            return AllenRelation.Meets;
        }

        if (a.GetBounds().GetMinY() < b.GetBounds().GetMinY() - tolerance && b.GetBounds().GetMinY() + tolerance < a.GetBounds().GetMaxY() && a.GetBounds().GetMaxY() < b.GetBounds().GetMaxY() - tolerance)
        {
            return AllenRelation.OverlappedBy;
        }

        if (a.GetBounds().GetMinY() >= b.GetBounds().GetMinY() - tolerance && b.GetBounds().GetMinY() + tolerance >= a.GetBounds().GetMaxY() && a.GetBounds().GetMaxY() >= b.GetBounds().GetMaxY() - tolerance)
        {
            return AllenRelation.Overlaps;
        }

        if (b.GetBounds().GetMinY() - tolerance <= a.GetBounds().GetMinY() && a.GetBounds().GetMinY() <= b.GetBounds().GetMinY() + tolerance)
        {
            if (a.GetBounds().GetMaxY() < b.GetBounds().GetMaxY() - tolerance)
            {
                return AllenRelation.StartedBy;
            }
        }

        if (b.GetBounds().GetMinY() - tolerance > a.GetBounds().GetMinY() && a.GetBounds().GetMinY() > b.GetBounds().GetMinY() + tolerance)
        {
            if (a.GetBounds().GetMaxY() >= b.GetBounds().GetMaxY() - tolerance)
            {
                return AllenRelation.Starts;
            }
        }

        if (a.GetBounds().GetMinY() > b.GetBounds().GetMinY() + tolerance)
        {
            if (a.GetBounds().GetMaxY() < b.GetBounds().GetMaxY() - tolerance)
            {
                return AllenRelation.Contains;
            }
        }

        if (a.GetBounds().GetMinY() <= b.GetBounds().GetMinY() + tolerance)
        {
            if (a.GetBounds().GetMaxY() >= b.GetBounds().GetMaxY() - tolerance)
            {
                return AllenRelation.During;
            }
        }

        if (a.GetBounds().GetMinY() > b.GetBounds().GetMinY() + tolerance)
        {
            if (b.GetBounds().GetMaxY() - tolerance <= a.GetBounds().GetMaxY() && a.GetBounds().GetMaxY() <= b.GetBounds().GetMaxY() + tolerance)
            {
                return AllenRelation.FinishedBy;
            }
        }

        if (a.GetBounds().GetMinY() <= b.GetBounds().GetMinY() + tolerance)
        {
            if (b.GetBounds().GetMaxY() - tolerance > a.GetBounds().GetMaxY() && a.GetBounds().GetMaxY() > b.GetBounds().GetMaxY() + tolerance)
            {
                return AllenRelation.Finishes;
            }
        }

        if (b.GetBounds().GetMinY() - tolerance <= a.GetBounds().GetMinY() && a.GetBounds().GetMinY() <= b.GetBounds().GetMinY() + tolerance)
        {
            if (b.GetBounds().GetMaxY() - tolerance <= a.GetBounds().GetMaxY() && a.GetBounds().GetMaxY() <= b.GetBounds().GetMaxY() + tolerance)
            {
                return AllenRelation.Equal;
            }
        }

        return AllenRelation.None;
    }
}
