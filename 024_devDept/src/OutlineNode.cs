using System;
using System.Collections.Generic;

/// <summary>
/// An entry of a document outline, with its nested entries and the items found for it.
/// </summary>
/// <remarks>Instances of this type do not have to be disposed.</remarks>
internal class OutlineNode
{
    private readonly int level;
    private readonly int pageIndex;
    private readonly string actionName;
    private readonly PropertyMap attributes;
    private readonly bool isOpen;
    private readonly IReadOnlyList<OutlineNode> children;
    private readonly IReadOnlyList<LineAnnotation> annotations;
    private readonly IReadOnlyList<StyleRunList> marks;
    private readonly IReadOnlyList<IResourceSource> links;
    private readonly string title;
    private readonly string uri;
    private readonly string target;
    private readonly string label;

    /// <summary>
    /// Initializes a new instance of the <see cref="OutlineNode" /> class.
    /// </summary>
    public OutlineNode(
        int level,
        InternedString actionName,
        PropertyMap attributes,
        string title,
        string uri,
        string target,
        string label,
        bool isOpen,
        IReadOnlyList<OutlineNode> children,
        IReadOnlyList<LineAnnotation> matches,
        IReadOnlyList<StyleRunList> marks,
        IReadOnlyList<IResourceSource> links,
        int pageIndex)
    {
        this.level = level;
        // The interned name is converted to a string once here, so ActionName() returns a plain
        // string.
        this.actionName = (string)actionName;
        this.title = title;
        this.uri = uri;
        this.target = target;
        this.label = label;
        // A missing attribute map is replaced by an empty one, so Attributes() never returns null.
        this.attributes = attributes ?? new PropertyMap((IReadOnlyDictionary<InternedString, Expression2>)new Dictionary<InternedString, Expression2>());
        this.isOpen = isOpen;
        // The four lists are required; pass empty lists, not null, for an entry with no children,
        // annotations, marks or links.
        this.children = children ?? throw new ArgumentNullException("children");
        this.annotations = matches ?? throw new ArgumentNullException("matches");
        this.marks = marks ?? throw new ArgumentNullException("marks");
        this.links = links ?? throw new ArgumentNullException("links");
        this.pageIndex = pageIndex;
    }

    /// <summary>
    /// Gets the nesting level of this entry.
    /// </summary>
    public int Level()
    {
        return this.level;
    }

    /// <summary>
    /// Gets the page index of this entry.
    /// </summary>
    public int PageIndex()
    {
        return this.pageIndex;
    }

    /// <summary>
    /// Gets the name of the action of this entry.
    /// </summary>
    public string ActionName()
    {
        return this.actionName;
    }

    /// <summary>
    /// Gets the attributes of this entry, never <c>null</c>.
    /// </summary>
    public PropertyMap Attributes()
    {
        return this.attributes;
    }

    /// <summary>
    /// Gets a value indicating if this entry should open expanded.
    /// </summary>
    public bool IsOpen()
    {
        return this.isOpen;
    }

    /// <summary>
    /// Any nested entries.
    /// </summary>
    public IReadOnlyList<OutlineNode> Children()
    {
        return this.children;
    }

    /// <summary>
    /// Annotations of this entry.
    /// </summary>
    public IReadOnlyList<LineAnnotation> Annotations()
    {
        return this.annotations;
    }

    /// <summary>
    /// Marks of this entry.
    /// </summary>
    public IReadOnlyList<StyleRunList> Marks()
    {
        return this.marks;
    }

    /// <summary>
    /// Links of this entry.
    /// </summary>
    public IReadOnlyList<IResourceSource> Links()
    {
        return this.links;
    }

    /// <summary>
    /// Gets the title of this entry.
    /// </summary>
    public string Title()
    {
        return this.title;
    }

    /// <summary>
    /// Gets the URI of this entry.
    /// </summary>
    public string Uri()
    {
        return this.uri;
    }

    /// <summary>
    /// Gets the target of this entry.
    /// </summary>
    public string Target()
    {
        return this.target;
    }

    /// <summary>
    /// Gets the label of this entry.
    /// </summary>
    public string Label()
    {
        return this.label;
    }

    /// <inheritdoc />
    public override string ToString()
    {
        // Only the count of the children is printed, not their contents, so the text stays short
        // for deep outlines.
        return string.Format(
            "OutlineNode [ PageIndex = {0}, Level = {1}, Action = {2}, Attributes = {3}, Children = {4} ]",
            this.PageIndex(),
            this.Level(),
            this.ActionName(),
            this.Attributes(),
            this.Children().Count);
    }
}
