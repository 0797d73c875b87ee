/// <summary>
/// Abstract base that keeps seven values fixed at construction and exposes them read-only, some as
/// properties and some as Get methods. ToString puts only the kind into a StringTable pattern.
/// </summary>
internal abstract class NamedItemBase
{
    private readonly PropertyMap source;
    private readonly string label;
    private readonly FormFieldKind kind;
    private readonly uint flags;
    private readonly MediaInfo options;
    private readonly int? priority;
    private readonly RotatedRectangle? unit;

    protected NamedItemBase(PropertyMap source, string label, uint flags, FormFieldKind kind, MediaInfo options, int? priority, RotatedRectangle? unit)
    {
        // Source and label are required: a null for either throws ArgumentNullException, with the
        // parameter name taken from StringTable.
        this.source = source ?? throw new System.ArgumentNullException(StringTable.lha(873907194));
        this.label = label ?? throw new System.ArgumentNullException(StringTable.lha(873907169));
        this.flags = flags;
        this.kind = kind;
        // A null options argument is replaced by a MediaInfo whose four arguments are all null, so
        // Options never returns null.
        MediaInfo resolvedOptions = options;
        if (options == null)
	        resolvedOptions = new MediaInfo(default(PageKey?), null, null, null);
        this.options = resolvedOptions;
        this.priority = priority;
        this.unit = unit;
    }

    [NonLocalized]
    public PropertyMap Source {
        get { return source; } }

    [NonLocalized]
    public string Label {
        get { return label; } }

    public FormFieldKind GetKind()
    {
        return kind;
    }

    public uint GetFlags()
    {
        return flags;
    }

    [NonLocalized]
    public MediaInfo Options {
        get { return options; } }

    public int? GetPriority()
    {
        return priority;
    }

    public RotatedRectangle? GetUnit()
    {
        return unit;
    }

    public override string ToString()
    {
        return string.Format(StringTable.lha(873898711), this.GetKind());
    }
}
