/*
 * Immutable record of 29 values, including amounts, names, ranges, flags, a tag list and a
 * snapshot lookup. The constructor sets them once, and one getter per field reads them back. The
 * only logic is the int-to-cby cast during construction and the ToString summary.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

internal sealed class OrderSpec
{
    private readonly decimal amount;
    /// <summary>
    /// Held by reference exactly as passed. The read-only interface blocks changes through this
    /// object, but whoever holds the underlying list can still change what GetTags returns.
    /// </summary>
    private readonly IReadOnlyList<string> tags;
    private readonly cby category;
    private readonly string primaryName;
    private readonly string secondaryName;
    private readonly string identifier;
    private readonly string description;
    private readonly RotatedRectangle kind;
    private readonly string alias;
    private readonly string key;
    private readonly string note;
    private readonly int rank;
    private readonly int revision;
    private readonly string message;
    private readonly int priority;
    private readonly bool isActive;
    private readonly DoublePair2 mode;
    private readonly bool isEnabled;
    /// <summary>
    /// The decimal fields from minimum to ceiling keep exact base-10 digits. The constructor
    /// enforces no relation among them, such as minimum not exceeding maximum or floor not
    /// exceeding ceiling, so callers must pass consistent ranges.
    /// </summary>
    private readonly decimal minimum;
    private readonly decimal maximum;
    private readonly decimal start;
    private readonly decimal end;
    private readonly decimal step;
    private readonly decimal tolerance;
    private readonly decimal threshold;
    private readonly cjd schedule;
    private readonly decimal floor;
    private readonly decimal ceiling;
    /// <summary>
    /// Stored without copying, like tags, so later changes to the underlying dictionary show
    /// through GetLookup.
    /// </summary>
    private readonly IReadOnlyDictionary<string, ViewSnapshot> lookup;

    /// <summary>
    /// Assigns every argument as given, with no null or range checks, so any reference-typed field
    /// may be null.
    /// </summary>
    public OrderSpec(decimal amount, IReadOnlyList<string> tags, int category, string primaryName, string secondaryName, string identifier, string description, RotatedRectangle kind, string alias, string key, string note, int rank, int revision, string message, int priority, bool isActive, DoublePair2 mode, bool isEnabled, decimal minimum, decimal maximum, decimal start, decimal end, decimal step, decimal tolerance, decimal threshold, cjd schedule, decimal floor, decimal ceiling, IReadOnlyDictionary<string, ViewSnapshot> lookup)
    {
        this.amount = amount;
        this.tags = tags;
        // The int is cast to cby here, and the constructor rejects no value.
        this.category = (cby)category;
        this.primaryName = primaryName;
        this.secondaryName = secondaryName;
        this.identifier = identifier;
        this.description = description;
        this.kind = kind;
        this.alias = alias;
        this.key = key;
        this.note = note;
        this.rank = rank;
        this.revision = revision;
        this.message = message;
        this.priority = priority;
        this.isActive = isActive;
        this.mode = mode;
        this.isEnabled = isEnabled;
        this.minimum = minimum;
        this.maximum = maximum;
        this.start = start;
        this.end = end;
        this.step = step;
        this.tolerance = tolerance;
        this.threshold = threshold;
        this.schedule = schedule;
        this.floor = floor;
        this.ceiling = ceiling;
        this.lookup = lookup;
    }

    /// <summary>
    /// Each getter returns its field unchanged and computes or copies nothing.
    /// </summary>
    public decimal GetAmount()
    {
        return this.amount;
    }

    public IReadOnlyList<string> GetTags()
    {
        return this.tags;
    }

    public cby GetCategory()
    {
        return this.category;
    }

    public string GetPrimaryName()
    {
        return this.primaryName;
    }

    public string GetSecondaryName()
    {
        return this.secondaryName;
    }

    public string GetIdentifier()
    {
        return this.identifier;
    }

    public string GetDescription()
    {
        return this.description;
    }

    public RotatedRectangle GetKind()
    {
        return this.kind;
    }

    public string GetAlias()
    {
        return this.alias;
    }

    public string GetKey()
    {
        return this.key;
    }

    public string GetNote()
    {
        return this.note;
    }

    public int GetRank()
    {
        return this.rank;
    }

    public int GetRevision()
    {
        return this.revision;
    }

    public string GetMessage()
    {
        return this.message;
    }

    public int GetPriority()
    {
        return this.priority;
    }

    public bool GetIsActive()
    {
        return this.isActive;
    }

    public DoublePair2 GetMode()
    {
        return this.mode;
    }

    public bool GetIsEnabled()
    {
        return this.isEnabled;
    }

    public decimal GetMinimum()
    {
        return this.minimum;
    }

    public decimal GetMaximum()
    {
        return this.maximum;
    }

    public decimal GetStart()
    {
        return this.start;
    }

    public decimal GetEnd()
    {
        return this.end;
    }

    public decimal GetStep()
    {
        return this.step;
    }

    public decimal GetTolerance()
    {
        return this.tolerance;
    }

    public decimal GetThreshold()
    {
        return this.threshold;
    }

    public cjd GetSchedule()
    {
        return this.schedule;
    }

    public decimal GetFloor()
    {
        return this.floor;
    }

    public decimal GetCeiling()
    {
        return this.ceiling;
    }

    public IReadOnlyDictionary<string, ViewSnapshot> GetLookup()
    {
        return this.lookup;
    }

    /// <summary>
    /// The summary uses a string-table format with the primary name, or the secondary name only
    /// when the primary is null, plus the priority. An empty primary name is still used. If both
    /// names are null, string.Format renders that argument as empty text.
    /// </summary>
    public override string ToString()
    {
        return string.Format(StringTable.GetString(873864293), this.GetPrimaryName() ?? this.GetSecondaryName(), this.GetPriority());
    }
}
