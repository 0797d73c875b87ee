/*
 * Read-only record of 29 values: totals, text fields, an index range, flags, numeric limits,
 * geometry values and a lookup table. The constructor fills the record once, and there is one
 * accessor per field to read it back. Apart from converting kind to ValueKind, the constructor
 * computes nothing. ToString is the only member that combines values. Because every field is
 * readonly, changing a value means building a new record through the constructor with all 29
 * arguments in the same order.
 */
using System.Collections.Generic;

internal sealed class ItemRecord
{
    private readonly decimal total;
    /// <summary>
    /// Tags and lookup keep the references passed in, so later changes to the caller's collections
    /// are visible through Tags() and Lookup().
    /// </summary>
    private readonly IReadOnlyList<string> tags;
    private readonly ValueKind kind;
    private readonly string code;
    private readonly string label;
    private readonly string title;
    private readonly string notes;
    private readonly PdfRectangle unit;
    private readonly string source;
    private readonly string target;
    private readonly string owner;
    private readonly int startIndex;
    private readonly int endIndex;
    private readonly string region;
    private readonly int rank;
    private readonly bool isActive;
    private readonly ViewBounds2 window;
    private readonly bool isVisible;
    private readonly decimal minimum;
    private readonly decimal maximum;
    private readonly decimal tolerance;
    private readonly decimal scale;
    private readonly decimal offset;
    private readonly decimal step;
    private readonly decimal margin;
    private readonly DoublePair2 mode;
    private readonly decimal baseline;
    private readonly decimal ceiling;
    private readonly IReadOnlyDictionary<string, Binding> lookup;

    /// <summary>
    /// Accepts every value as given. Nothing is checked for null, and neither minimum against
    /// maximum nor startIndex against endIndex is checked for order. Arguments are positional and
    /// many share a type, so swapping two adjacent decimals or strings compiles without error.
    /// </summary>
    public ItemRecord(decimal total, IReadOnlyList<string> tags, int kind, string code, string label, string title, string notes, PdfRectangle unit, string source, string target, string owner, int startIndex, int endIndex, string region, int rank, bool isActive, ViewBounds2 window, bool isVisible, decimal minimum, decimal maximum, decimal tolerance, decimal scale, decimal offset, decimal step, decimal margin, DoublePair2 mode, decimal baseline, decimal ceiling, IReadOnlyDictionary<string, Binding> lookup)
    {
        this.total = total;
        this.tags = tags;
        // The int is cast to ValueKind with no range check, so a number with no named member is
        // stored unchanged and returned by Kind().
        this.kind = (ValueKind)kind;
        this.code = code;
        this.label = label;
        this.title = title;
        this.notes = notes;
        this.unit = unit;
        this.source = source;
        this.target = target;
        this.owner = owner;
        this.startIndex = startIndex;
        this.endIndex = endIndex;
        this.region = region;
        this.rank = rank;
        this.isActive = isActive;
        this.window = window;
        this.isVisible = isVisible;
        this.minimum = minimum;
        this.maximum = maximum;
        this.tolerance = tolerance;
        this.scale = scale;
        this.offset = offset;
        this.step = step;
        this.margin = margin;
        this.mode = mode;
        this.baseline = baseline;
        this.ceiling = ceiling;
        this.lookup = lookup;
    }

    public decimal Total() => total;

    public IReadOnlyList<string> Tags() => tags;

    public ValueKind Kind() => kind;

    public string Code() => code;

    public string Label() => label;

    public string Title() => title;

    public string Notes() => notes;

    public PdfRectangle Unit() => unit;

    public string Source() => source;

    public string Target() => target;

    public string Owner() => owner;

    public int StartIndex() => startIndex;

    public int EndIndex() => endIndex;

    public string Region() => region;

    public int Rank() => rank;

    public bool IsActive() => isActive;

    public ViewBounds2 Window() => window;

    public bool IsVisible() => isVisible;

    public decimal Minimum() => minimum;

    public decimal Maximum() => maximum;

    public decimal Tolerance() => tolerance;

    public decimal Scale() => scale;

    public decimal Offset() => offset;

    public decimal Step() => step;

    public decimal Margin() => margin;

    public DoublePair2 Mode() => mode;

    public decimal Baseline() => baseline;

    public decimal Ceiling() => ceiling;

    public IReadOnlyDictionary<string, Binding> Lookup() => lookup;

    /// <summary>
    /// Falls back to Label only when Code is null; an empty Code string is still used as is.
    /// </summary>
    public override string ToString() => string.Format(ResourceStrings.GetString(984686644), Code() ?? Label(), Rank());
}
