/*
 * Base class for field descriptors that stores a source dictionary, a name, flags, a field kind,
 * label options, an optional first index and an optional range override. Each value is set once in
 * the constructor and exposed read-only through properties or getters. Subclasses supply every
 * value through the protected constructor.
 */
using System;

internal abstract class DescriptorBase
{
    private readonly ValueDictionary source;

    private readonly string name;

    private readonly FormFieldKind kind;

    private readonly uint flags;

    private readonly LabelInfo options;

    private readonly int? firstIndex;

    private readonly PdfRectangle? rangeOverride;

    protected DescriptorBase(ValueDictionary source, string name, uint flags, FormFieldKind kind, LabelInfo options, int? firstIndex, PdfRectangle? rangeOverride)
    {
        // Source and name are required and throw when null. The flags, kind, first index and range
        // override are stored as given, so null stays null for the nullable values.
        this.source = source ?? throw new ArgumentNullException(ResourceStrings.GetString(984740789));
        this.name = name ?? throw new ArgumentNullException(ResourceStrings.GetString(984740782));
        this.flags = flags;
        this.kind = kind;
        LabelInfo labelInfo = options;
        // A null options argument is replaced with an empty LabelInfo, so Options never returns
        // null.
        if (options == null)
        {
            labelInfo = new LabelInfo(default(NodeKey?), null, null, null);
        }
        this.options = labelInfo;
        this.firstIndex = firstIndex;
        this.rangeOverride = rangeOverride;
    }

    [Preserve]
    public ValueDictionary Source => source;

    [Preserve]
    public string Name => name;

    public FormFieldKind GetFormat()
    {
        return kind;
    }

    public uint GetFlags()
    {
        return flags;
    }

    [Preserve]
    public LabelInfo Options => options;

    public int? GetFirstIndex()
    {
        return firstIndex;
    }

    public PdfRectangle? GetRangeOverride()
    {
        return rangeOverride;
    }

    /// <summary>
    /// The text includes only the field kind, formatted through a resource format string.
    /// </summary>
    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984716616), GetFormat());
    }
}
