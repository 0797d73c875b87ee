/// <summary>
/// Represents an outline node for a page-level element: a kind, a title, a subtitle, an optional
/// rotated page bound and a list of interned flags. All other data passes straight to OutlineNode,
/// and the base's boolean argument is always true. The four HasFlag methods each test the flag list
/// for one fixed key.
/// </summary>
internal sealed class PageElement : OutlineNode
{
    private readonly ElementKind kind;
    private readonly string title2;
    private readonly string subtitle;
    private readonly System.Nullable<RotatedRectangle> pageLimit;
    private System.Collections.Generic.IReadOnlyList<InternedString> flags;

    internal PageElement(
        int dayStart,
        InternedString knownKey,
        PropertyMap controlStyles,
        string propertyValue,
        string emojiData,
        string chainLastValue,
        string cultureSections,
        ElementKind kind,
        string title2,
        string subtitle,
        System.Nullable<RotatedRectangle> pageLimit,
        System.Collections.Generic.IReadOnlyList<InternedString> flags,
        System.Collections.Generic.IReadOnlyList<OutlineNode> scaleWrongMembers,
        System.Collections.Generic.IReadOnlyList<LineAnnotation> typeValuesWriter,
        System.Collections.Generic.IReadOnlyList<StyleRunList> customItems,
        System.Collections.Generic.IReadOnlyList<IResourceSource> colorWriteAlignment,
        int lastScaleValue)
        : base(
            dayStart,
            knownKey,
            controlStyles,
            propertyValue,
            emojiData,
            chainLastValue,
            cultureSections,
            true,
            scaleWrongMembers,
            typeValuesWriter,
            customItems,
            colorWriteAlignment,
            lastScaleValue)
    {
        this.kind = kind;
        this.title2 = title2;
        this.subtitle = subtitle;
        this.pageLimit = pageLimit;

        // A null flag list becomes the shared empty array, so ContainsFlag can enumerate the flags
        // right after construction.
        this.SetFlags(flags ?? EmptyArray<InternedString>.Get());
    }

    public ElementKind Kind()
    {
        return this.kind;
    }

    public string Title2()
    {
        return this.title2;
    }

    public string Subtitle()
    {
        return this.subtitle;
    }

    public System.Nullable<RotatedRectangle> PageLimit()
    {
        return this.pageLimit;
    }

    public System.Collections.Generic.IReadOnlyList<InternedString> Flags()
    {
        return this.flags;
    }

    /// <summary>
    /// Replaces the list that the HasFlag methods search; the list reference is stored as given.
    /// </summary>
    public void SetFlags(System.Collections.Generic.IReadOnlyList<InternedString> value)
    {
        this.flags = value;
    }

    public bool HasFlagOne()
    {
        return this.ContainsFlag(InternedString.Key481);
    }

    public bool HasFlagTwo()
    {
        return this.ContainsFlag(InternedString.Key51);
    }

    public bool HasFlagThree()
    {
        return this.ContainsFlag(InternedString.Key285);
    }

    public bool HasFlagFour()
    {
        return this.ContainsFlag(InternedString.Key416);
    }

    private bool ContainsFlag(InternedString flagToSearch)
    {
        // Linear search using InternedString's == operator. It returns on the first match, so
        // duplicate flags make no difference.
        foreach (InternedString flag in this.Flags())
        {
            if (flag == flagToSearch)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Unknown is 0, so it is the value of a default ElementKind.
    /// </summary>
    public enum ElementKind : int
    {
        Unknown = 0,
        Pagination = 1,
        Layout = 2,
        Page = 3,
        Background = 4,
    }
}
