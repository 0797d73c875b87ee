/*
 * A set of options with read-only fields, filled from a mutable nested Builder. A derived class
 * passes a populated Builder to the protected constructor, which copies each value once and
 * substitutes defaults for anything left unset. Lists default to shared empty collections and the
 * scale defaults to MaximumScale. Step size defaults to 1, precision to 7 and tolerance to
 * MinimumTolerance. The two bounds stay nullable. Later setter calls on the Builder do not change
 * options already built, but the list instances are shared by reference rather than copied.
 */
using System;
using System.Collections.Generic;

internal abstract class LayoutOptions
{
    public static readonly decimal MaximumScale = 0.039625m;

    public static readonly decimal MinimumTolerance = 0.06m;

    private readonly IReadOnlyList<int> PrimaryIndices;
    private readonly IReadOnlyList<int> SecondaryIndices;
    private readonly IReadOnlyList<int> TertiaryIndices;
    private readonly IReadOnlyList<int> QuaternaryIndices;
    private readonly decimal Scale;
    private readonly int Precision;
    private readonly int StepSize;
    private readonly decimal? LowerBound;
    private readonly decimal? UpperBound;
    private readonly IReadOnlyList<decimal> LowerValues;
    private readonly IReadOnlyList<decimal> UpperValues;
    private readonly bool Locked;
    private readonly int RetryCount;
    private readonly decimal Tolerance;

    /// <summary>
    /// A null builder fails at once, before any field is read.
    /// </summary>
    protected LayoutOptions(Builder builder)
    {
        if (builder == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984687871));
        }

        PrimaryIndices = builder.GetPrimaryIndices() ?? EmptyCollections<int>.GetEmpty();
        SecondaryIndices = builder.GetSecondaryIndices() ?? EmptyCollections<int>.GetEmpty();
        TertiaryIndices = builder.GetTertiaryIndices() ?? EmptyCollections<int>.GetEmpty();
        QuaternaryIndices = builder.GetQuaternaryIndices() ?? EmptyCollections<int>.GetEmpty();
        // The ?? operator keeps explicit values, so a builder scale of 0 stays 0. Only a null
        // scale becomes 0.039625.
        Scale = builder.GetScale() ?? MaximumScale;
        // No check keeps StepSize or Precision positive, so a builder value of 0 or -1 passes
        // straight through.
        StepSize = builder.GetStepSize() ?? 1;
        Precision = builder.GetPrecision() ?? 7;
        // The bounds get no default, so callers must handle null for either one.
        LowerBound = builder.GetLowerBound();
        UpperBound = builder.GetUpperBound();
        LowerValues = builder.GetLowerValues() ?? EmptyCollections<decimal>.GetEmpty();
        UpperValues = builder.GetUpperValues() ?? EmptyCollections<decimal>.GetEmpty();
        // GetValueOrDefault turns an unset lock into false and an unset retry count into 0. These
        // two have no named constant, unlike the scale and tolerance.
        Locked = builder.GetIsLocked().GetValueOrDefault();
        RetryCount = builder.GetRetryCount().GetValueOrDefault();
        // An explicit tolerance of 0 is kept. Only a missing tolerance becomes 0.06.
        Tolerance = builder.GetTolerance() ?? MinimumTolerance;
    }

    public IReadOnlyList<int> GetPrimaryIndices() => PrimaryIndices;

    public IReadOnlyList<int> GetSecondaryIndices() => SecondaryIndices;

    public IReadOnlyList<int> GetTertiaryIndices() => TertiaryIndices;

    public IReadOnlyList<int> GetQuaternaryIndices() => QuaternaryIndices;

    public decimal GetScale() => Scale;

    public int GetPrecision() => Precision;

    public int GetStepSize() => StepSize;

    public decimal? GetLowerBound() => LowerBound;

    public decimal? GetUpperBound() => UpperBound;

    public IReadOnlyList<decimal> GetLowerValues() => LowerValues;

    public IReadOnlyList<decimal> GetUpperValues() => UpperValues;

    public bool IsLocked() => Locked;

    public int GetRetryCount() => RetryCount;

    public decimal GetTolerance() => Tolerance;

    /// <summary>
    /// Every builder property is nullable so that "not set" can be told apart from a real value
    /// such as 0 or false. The options constructor relies on this distinction to decide when to
    /// apply a default.
    /// </summary>
    public abstract class Builder
    {
        private IReadOnlyList<int> PrimaryIndices;
        private IReadOnlyList<int> SecondaryIndices;
        private IReadOnlyList<int> TertiaryIndices;
        private IReadOnlyList<int> QuaternaryIndices;
        private decimal? Scale;
        private int? Precision;
        private int? StepSize;
        private decimal? LowerBound;
        private decimal? UpperBound;
        private IReadOnlyList<decimal> LowerValues;
        private IReadOnlyList<decimal> UpperValues;
        private bool? Locked;
        private int? RetryCount;
        private decimal? Tolerance;

        protected Builder()
        {
        }

        public IReadOnlyList<int> GetPrimaryIndices() => PrimaryIndices;

        /// <summary>
        /// The setters store the list reference as given. Passing null resets the property to
        /// unset, which yields an empty list in the built options.
        /// </summary>
        public void SetPrimaryIndices(IReadOnlyList<int> value) => PrimaryIndices = value;

        public IReadOnlyList<int> GetSecondaryIndices() => SecondaryIndices;

        public void SetSecondaryIndices(IReadOnlyList<int> value) => SecondaryIndices = value;

        public IReadOnlyList<int> GetTertiaryIndices() => TertiaryIndices;

        public void SetTertiaryIndices(IReadOnlyList<int> value) => TertiaryIndices = value;

        public IReadOnlyList<int> GetQuaternaryIndices() => QuaternaryIndices;

        public void SetQuaternaryIndices(IReadOnlyList<int> value) => QuaternaryIndices = value;

        public decimal? GetScale() => Scale;

        public void SetScale(decimal? value) => Scale = value;

        public int? GetPrecision() => Precision;

        public void SetPrecision(int? value) => Precision = value;

        public int? GetStepSize() => StepSize;

        public void SetStepSize(int? value) => StepSize = value;

        public decimal? GetLowerBound() => LowerBound;

        public void SetLowerBound(decimal? value) => LowerBound = value;

        public decimal? GetUpperBound() => UpperBound;

        public void SetUpperBound(decimal? value) => UpperBound = value;

        public IReadOnlyList<decimal> GetLowerValues() => LowerValues;

        public void SetLowerValues(IReadOnlyList<decimal> value) => LowerValues = value;

        public IReadOnlyList<decimal> GetUpperValues() => UpperValues;

        public void SetUpperValues(IReadOnlyList<decimal> value) => UpperValues = value;

        public bool? GetIsLocked() => Locked;

        public void SetIsLocked(bool? value) => Locked = value;

        public int? GetRetryCount() => RetryCount;

        public void SetRetryCount(int? value) => RetryCount = value;

        public decimal? GetTolerance() => Tolerance;

        /// <summary>
        /// The setters can be called in any order and any number of times. Only the values present
        /// when the options constructor runs are used.
        /// </summary>
        public void SetTolerance(decimal? value) => Tolerance = value;
    }
}
