internal abstract class RangeSourceBase
{
    private readonly ValueDictionary inputRange;
    private readonly ByteSequenceValue profile;
    private readonly ReadOnlyCommandList primary;
    private readonly ReadOnlyCommandList secondary;
    public abstract FunctionKind Build();
    public abstract double[] Apply(double[] values);
    private int secondaryCount = -1;
    private int primaryCount = -1;
    public RangeSourceBase(ValueDictionary inputRange, ReadOnlyCommandList secondary, ReadOnlyCommandList primary)
    {
        this.inputRange = inputRange;
        this.secondary = secondary;
        this.primary = primary;
    }
    public RangeSourceBase(ByteSequenceValue profile, ReadOnlyCommandList secondary, ReadOnlyCommandList primary)
    {
        this.profile = profile;
        this.secondary = secondary;
        this.primary = primary;
    }
    public ValueDictionary InputRange()
    {
        return inputRange;
    }
    public ByteSequenceValue Profile()
    {
        return profile;
    }
    /// <summary>
    /// A profile takes precedence over the directly supplied range. Only one of the two
    /// constructors sets either one, so the other stays null.
    /// </summary>
    public ValueDictionary EffectiveRange()
    {
        if (Profile() != null)
        {
            return Profile().GetDictionary();
        }
        return InputRange();
    }
    /// <summary>
    /// The count is computed once and cached, with -1 meaning not yet computed. A null primary list
    /// counts as zero pairs. Each pair of entries is one range, so an odd trailing entry is
    /// ignored.
    /// </summary>
    public int PrimaryCount()
    {
        if (primaryCount == -1)
        {
            if (Primary() == null)
            {
                primaryCount = 0;
            }
            else
            {
                primaryCount = Primary().GetCount() / 2;
            }
        }
        return primaryCount;
    }
    public cmv CreatePrimary(int count)
    {
        return new cmv(System.Linq.Enumerable.Select<NumericObject, double>(System.Linq.Enumerable.OfType<NumericObject>(Primary().GetValue()), (NumericObject item) =>
        {
            return item.ohb();
        }), count);
    }
    /// <summary>
    /// Cached like PrimaryCount, but there is no null check, so a null secondary list throws on the
    /// first call.
    /// </summary>
    public int SecondaryCount()
    {
        if (secondaryCount == -1)
        {
            ReadOnlyCommandList list = Secondary();
            secondaryCount = list.GetCount() / 2;
        }
        return secondaryCount;
    }
    public cmv CreateSecondary(int count)
    {
        return new cmv(System.Linq.Enumerable.Select<NumericObject, double>(System.Linq.Enumerable.OfType<NumericObject>(Secondary().GetValue()), (NumericObject item) =>
        {
            return item.ohb();
        }), count);
    }
    protected ReadOnlyCommandList Primary()
    {
        return primary;
    }
    private ReadOnlyCommandList Secondary()
    {
        return secondary;
    }
    protected double[] ClampAll(double[] values)
    {
        int i;
        ReadOnlyCommandList list = Primary();
        double[] limits, result;
        if (list != null && list.GetCount() > 0)
        {
            limits = System.Linq.Enumerable.ToArray<double>(System.Linq.Enumerable.Select<NumericObject, double>(System.Linq.Enumerable.OfType<NumericObject>(list.GetValue()), (NumericObject item) =>
            {
                return item.ohb();
            }));
            // Limits are stored as min/max pairs, so the output holds one value per pair. Example:
            // six limits [0,1, 0,1, 0,1] give three outputs, and each input is clamped to its own
            // [0,1] range. Values beyond the pair count are dropped, and the input must hold at
            // least as many values as there are pairs or indexing throws.
            int count = limits.Length / 2;
            result = new double[count];
            for (i = 0; i < count; i++)
            {
                int offset = i << 1;
                result[i] = Clamp(values[i], limits[offset], limits[offset + 1]);
            }
        }
        else
        {
            // With no primary limits the caller's array is returned as it is, not a copy, so
            // changes to the result reach the input.
            result = values;
        }
        return result;
    }
    /// <summary>
    /// No check that min &lt;= max. If min exceeds max, values below min return min and all others
    /// return max.
    /// </summary>
    public static double Clamp(double value, double min, double max)
    {
        if (value < min)
        {
            return min;
        }
        if (value > max)
        {
            return max;
        }
        return value;
    }
    protected static double Interpolate(double value, double fromMin, double fromMax, double toMin, double toMax)
    {
        return toMin + (value - fromMin) * (toMax - toMin) / (fromMax - fromMin);
    }
}
