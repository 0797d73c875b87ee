/*
 * For each entry of a monotone list of values, computes the gap to its nearest neighbour and
 * writes it into bounds. The first character of kind selects either a full list of rows values or
 * a partial list of min(rows, columns) values, which must also be nonnegative. Failed checks are
 * reported through errorLog. Otherwise the gaps are taken, the distance to zero is included in
 * some partial cases, and every bound is raised to a floor built from two adapterFactory
 * parameters.
 */
#pragma warning disable
using System;
using System.Linq;

internal sealed class StepBoundsCalculator {
    private StringMatcher matcher;
    private AdapterFactory adapterFactory;
    private ErrorLog errorLog;

    public StepBoundsCalculator (
        StringMatcher matcher,
        AdapterFactory adapterFactory,
        ErrorLog errorLog) {
        this.matcher = matcher;
        this.adapterFactory = adapterFactory;
        this.errorLog = errorLog;
    }

    public StepBoundsCalculator () {
        StringMatcher stringMatcher = new StringMatcher ();
        Context context = new Context ();
        ErrorLog log = new ErrorLog ();
        MachineParameters parameters = new MachineParameters (context);
        ArrayReader reader = new ArrayReader (context);
        LevelEstimator estimator = new LevelEstimator (context);
        Pipeline pipeline = new Pipeline (context, parameters, reader, estimator);
        AdapterFactory factory = new AdapterFactory (stringMatcher, pipeline);
        matcher = stringMatcher;
        adapterFactory = factory;
        errorLog = log;
    }

    /// <summary>
    /// kind must be non-empty, since Substring(0, 1) throws on an empty string. info is -1 for an
    /// unknown kind, -2 for rows &lt; 0, -3 for columns &lt; 0 in the partial case, and -4 for
    /// values that are neither non-decreasing nor non-increasing. When count is 0 the method
    /// returns with bounds untouched.
    /// </summary>
    public void ComputeStepBounds (String kind, int rows, int columns, double[] values, int valuesOffset, ref double[] bounds, int boundsOffset, ref int info) {
        int index;
        int count;
        int valuesBase;
        int boundsBase;
        bool decreasing = false;
        bool increasing = false;
        bool partial;
        double previous;
        bool lower = false;
        bool upper = false;
        partial = false;
        index = 0;
        count = 0;
        double scale = 0; 
        double eps = 0; 
        double next = 0; 
        previous = 0; 
        double floor;
        double safeMin = 0;
        floor = 0;
        valuesBase = -1 + valuesOffset;
        boundsBase = -1 + boundsOffset;
        kind = kind.Substring (0, 1);
        info = 0;
        bool full = matcher.IsSameInitial (kind, StringResources.Resolve (923160749));
        lower = matcher.IsSameInitial (kind, StringResources.Resolve (923160904));
        upper = matcher.IsSameInitial (kind, StringResources.Resolve (923160765));
        partial = lower | upper;
        if (full) {
            count = rows;
        } else if (partial) {
            count = System.Math.Min (rows, columns);
        }
        if (!full && !partial) {
            info = -1;
        } else if (rows < 0) {
            info = -2;
        } else if (count < 0) {
            info = -3;
        } else {
            increasing = true;
            decreasing = true;
            index = 1;
            // A single pass tracks both directions. Equal neighbours keep both flags, so a
            // constant list counts as both.
            while (index <= (count - 1)) {
                if (increasing) {
                    increasing = increasing && values[index + valuesBase] <= values[(index + 1) + valuesBase];
                }
                if (decreasing) {
                    decreasing = decreasing && values[index + valuesBase] >= values[(index + 1) + valuesBase];
                }
                index++;
            }
            // For partial kinds the sign is checked at the smallest end: the first value when
            // increasing, the last when decreasing.
            if (partial && count > 0) {
                if (increasing) {
                    increasing = increasing && 0 <= values[1 + valuesBase];
                }
                if (decreasing) {
                    decreasing = decreasing && values[count + valuesBase] >= 0;
                }
            }
            if (!(increasing | decreasing)) {
                info = -4;
            }
        }
        if (info != 0) {
            errorLog.ReportIllegalValue (StringResources.Resolve (923160741), -info);
            return;
        }
        if (count == 0) {
            return;
        }
        // A single value has no neighbour, so its bound comes from an adapterFactory parameter and
        // then still meets the floor.
        if (count == 1) {
            bounds[1 + boundsBase] = adapterFactory.GetParameter (StringResources.Resolve (923160728));
        } else {
            // Each bound is the smaller of the gaps on either side, and the end entries use their
            // one gap. For 1, 4, 6, 10 the gaps are 3, 2, 4, giving bounds 3, 2, 2, 4.
            previous = System.Math.Abs (values[2 + valuesBase] - values[1 + valuesBase]);
            bounds[1 + boundsBase] = previous;
            index = 2;
            while (index <= (count - 1)) {
                next = System.Math.Abs (values[(index + 1) + valuesBase] - values[index + valuesBase]);
                bounds[index + boundsBase] = System.Math.Min (previous, next);
                previous = next;
                index++;
            }
            bounds[count + boundsBase] = previous;
        }
        if (partial) {
            // Only for lower with rows > columns, or upper with rows < columns, does the smallest
            // value's own size also bound its entry. For increasing values 0.5 and 4, bound 1
            // becomes min(3.5, 0.5) = 0.5.
            if ((lower && rows > columns) || ((upper && rows < columns))) {
                if (increasing) {
                    bounds[1 + boundsBase] = System.Math.Min (bounds[1 + boundsBase], values[1 + valuesBase]);
                }
                if (decreasing) {
                    bounds[count + boundsBase] = System.Math.Min (bounds[count + boundsBase], values[count + valuesBase]);
                }
            }
        }
        eps = adapterFactory.GetParameter (StringResources.Resolve (923160749));
        safeMin = adapterFactory.GetParameter (StringResources.Resolve (923160720));
        // Because the list is monotone, the largest magnitude lies at one end. The floor is
        // eps*scale but at least safeMin, or eps alone when both ends are zero.
        scale = System.Math.Max (System.Math.Abs (values[1 + valuesBase]), System.Math.Abs (values[count + valuesBase]));
        if (scale == 0) {
            floor = eps;
        } else {
            floor = System.Math.Max (eps * scale, safeMin);
        }
        index = 1;
        while (index <= count) {
            bounds[index + boundsBase] = System.Math.Max (bounds[index + boundsBase], floor);
            index++;
        }
    }
}
