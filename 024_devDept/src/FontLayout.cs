/*
 * Holds a set of layout settings that is read once from a mutable nested Builder: four integer
 * code lists, two decimal weight lists, a scale, precision, minimum length, optional lower and
 * upper bounds, a flag, a count and a fallback value. A subclass fills a Builder and passes it to
 * the protected constructor. The constructor replaces each unset list with an empty array and each
 * unset number with a default, so the list accessors never return null. The bounds stay nullable
 * and pass through as given. After construction the fields are readonly and only read through
 * accessor methods.
 */
using System;
using System.Collections.Generic;

internal abstract class FontLayout
{
    private readonly IReadOnlyList<int> _firstCodes;
    private readonly IReadOnlyList<int> _secondCodes;
    private readonly IReadOnlyList<int> _thirdCodes;
    private readonly IReadOnlyList<int> _fourthCodes;
    private readonly decimal _scale;
    private readonly int _precision;
    private readonly int _minimumLength;
    private readonly decimal? _lowerBound;
    private readonly decimal? _upperBound;
    private readonly IReadOnlyList<decimal> _firstWeights;
    private readonly IReadOnlyList<decimal> _secondWeights;
    private readonly bool _flag;
    private readonly int _count;
    private readonly decimal _fallbackValue;

    /// <summary>
    /// Throws ArgumentNullException for a null builder; otherwise each builder getter is read
    /// exactly once, so later builder changes do not reach this instance's fields.
    /// </summary>
    protected FontLayout(Builder builder)
    {
        if (builder is null)
        {
            throw new ArgumentNullException("builder");
        }

        // A null list from the builder becomes an empty array, so callers of FirstCodes through
        // FourthCodes can iterate without null checks.
        _firstCodes = builder.GetFirstCodes() ?? Array.Empty<int>();
        _secondCodes = builder.GetSecondCodes() ?? Array.Empty<int>();
        _thirdCodes = builder.GetThirdCodes() ?? Array.Empty<int>();
        _fourthCodes = builder.GetFourthCodes() ?? Array.Empty<int>();

        var scale = builder.GetScale();
        // Only HasValue is tested, so an explicit 0 scale is kept; an unset scale takes
        // DefaultThreshold, 0.039625.
        _scale = scale.HasValue ? scale.GetValueOrDefault() : DefaultThreshold;

        // Unset minimum length becomes 1 and unset precision becomes 7; explicit values, including
        // 0 or negatives, are stored unchanged.
        _minimumLength = builder.GetMinimumLength().GetValueOrDefault(1);
        _precision = builder.GetPrecision().GetValueOrDefault(7);
        // Bounds keep null to mean that no bound was set.
        _lowerBound = builder.GetLowerBound();
        _upperBound = builder.GetUpperBound();
        // Unset weight lists become empty arrays, the same as the code lists.
        _firstWeights = builder.GetFirstWeights() ?? Array.Empty<decimal>();
        _secondWeights = builder.GetSecondWeights() ?? Array.Empty<decimal>();
        // GetValueOrDefault with no argument turns an unset flag into false and an unset count
        // into 0.
        _flag = builder.GetFlag().GetValueOrDefault();
        _count = builder.GetCount().GetValueOrDefault();

        var fallbackValue = builder.GetFallbackValue();
        // An unset fallback takes the static FallbackValue, 0.06.
        _fallbackValue = fallbackValue.HasValue ? fallbackValue.GetValueOrDefault() : FallbackValue;
    }

    /// <summary>
    /// Static field initializers run during type initialization, before any instance constructor,
    /// so the constructor can read these defaults.
    /// </summary>
    public readonly static decimal DefaultThreshold = (decimal)0.039625;
    public readonly static decimal FallbackValue = (decimal)0.06;

    public IReadOnlyList<int> FirstCodes()
    {
        return _firstCodes;
    }

    public IReadOnlyList<int> SecondCodes()
    {
        return _secondCodes;
    }

    public IReadOnlyList<int> ThirdCodes()
    {
        return _thirdCodes;
    }

    public IReadOnlyList<int> FourthCodes()
    {
        return _fourthCodes;
    }

    public decimal Scale()
    {
        return _scale;
    }

    public int Precision()
    {
        return _precision;
    }

    public int MinimumLength()
    {
        return _minimumLength;
    }

    public decimal? LowerBound()
    {
        return _lowerBound;
    }

    public decimal? UpperBound()
    {
        return _upperBound;
    }

    public IReadOnlyList<decimal> FirstWeights()
    {
        return _firstWeights;
    }

    public IReadOnlyList<decimal> SecondWeights()
    {
        return _secondWeights;
    }

    public bool Flag()
    {
        return _flag;
    }

    public int Count()
    {
        return _count;
    }

    /// <summary>
    /// Returns this instance's fallback, which equals the static FallbackValue only when the
    /// builder left it unset.
    /// </summary>
    public decimal FallbackValue2()
    {
        return _fallbackValue;
    }

    #region Abstract builder
    /// <summary>
    /// <see cref="FontLayout"/> builder.
    /// </summary>
    public abstract class Builder
    {
        /// <summary>
        /// Every builder field starts as null, which means unset; the FontLayout constructor turns
        /// each null into its default.
        /// </summary>
        private IReadOnlyList<int> _firstCodes;
        private IReadOnlyList<int> _secondCodes;
        private IReadOnlyList<int> _thirdCodes;
        private IReadOnlyList<int> _fourthCodes;
        private decimal? _scale;
        private int? _precision;
        private int? _minimumLength;
        private decimal? _lowerBound;
        private decimal? _upperBound;
        private IReadOnlyList<decimal> _firstWeights;
        private IReadOnlyList<decimal> _secondWeights;
        private bool? _flag;
        private int? _count;
        private decimal? _fallbackValue;

        /// <summary>
        /// Only derived builders can be created; setters may be called in any order and any number
        /// of times, and the last value set before the FontLayout constructor reads it wins.
        /// </summary>
        protected Builder()
        {
        }

        public IReadOnlyList<int> GetFirstCodes()
        {
            return _firstCodes;
        }

        public void SetFirstCodes(IReadOnlyList<int> value)
        {
            _firstCodes = value;
        }

        public IReadOnlyList<int> GetSecondCodes()
        {
            return _secondCodes;
        }

        public void SetSecondCodes(IReadOnlyList<int> value)
        {
            _secondCodes = value;
        }

        public IReadOnlyList<int> GetThirdCodes()
        {
            return _thirdCodes;
        }

        public void SetThirdCodes(IReadOnlyList<int> value)
        {
            _thirdCodes = value;
        }

        public IReadOnlyList<int> GetFourthCodes()
        {
            return _fourthCodes;
        }

        public void SetFourthCodes(IReadOnlyList<int> value)
        {
            _fourthCodes = value;
        }

        public decimal? GetScale()
        {
            return _scale;
        }

        /// <summary>
        /// Setting null resets the scale to unset, so DefaultThreshold applies again.
        /// </summary>
        public void SetScale(decimal? value)
        {
            _scale = value;
        }

        public int? GetPrecision()
        {
            return _precision;
        }

        public void SetPrecision(int? value)
        {
            _precision = value;
        }

        public int? GetMinimumLength()
        {
            return _minimumLength;
        }

        public void SetMinimumLength(int? value)
        {
            _minimumLength = value;
        }

        public decimal? GetLowerBound()
        {
            return _lowerBound;
        }

        public void SetLowerBound(decimal? value)
        {
            _lowerBound = value;
        }

        public decimal? GetUpperBound()
        {
            return _upperBound;
        }

        public void SetUpperBound(decimal? value)
        {
            _upperBound = value;
        }

        public IReadOnlyList<decimal> GetFirstWeights()
        {
            return _firstWeights;
        }

        public void SetFirstWeights(IReadOnlyList<decimal> value)
        {
            _firstWeights = value;
        }

        public IReadOnlyList<decimal> GetSecondWeights()
        {
            return _secondWeights;
        }

        public void SetSecondWeights(IReadOnlyList<decimal> value)
        {
            _secondWeights = value;
        }

        public bool? GetFlag()
        {
            return _flag;
        }

        public void SetFlag(bool? value)
        {
            _flag = value;
        }

        public int? GetCount()
        {
            return _count;
        }

        public void SetCount(int? value)
        {
            _count = value;
        }

        public decimal? GetFallbackValue()
        {
            return _fallbackValue;
        }

        public void SetFallbackValue(decimal? value)
        {
            _fallbackValue = value;
        }
    }
    #endregion
}
