using System;
using System.Collections.Generic;

/// <summary>
/// A node of a document outline (bookmark) tree: its name, its depth in the tree (0 for the top
/// level) and its child nodes.
/// </summary>
internal abstract class BookmarkNode
{
    private readonly string name;
    private readonly int level;
    private readonly IReadOnlyList<BookmarkNode> children;

    protected BookmarkNode(string name, int level, IReadOnlyList<BookmarkNode> children)
    {
        this.name = name;
        this.level = level;
        this.children = children ?? throw new ArgumentNullException(nameof(children));
    }

    public string GetName() => name;

    public int GetLevel() => level;

    public IReadOnlyList<BookmarkNode> GetChildren() => children;

    public bool IsLeaf() => children.Count == 0;
}
