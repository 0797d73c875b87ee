/*
 * A branch node in a tree of archive nodes that finds and places children by path. FindChild and
 * AttachChild both split the path through the archive. An absolute path is sent to the root, and a
 * relative one is walked one segment at a time by matching child names and recursing into the
 * matched child. AttachChild can also build missing intermediate PathNodes. AddAt and Append add
 * children named by their position. Most public methods first call RequireArchive.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#region PathNode

internal class PathNode : ArchiveNode
{
    #region Fields
    /// <summary>
    /// Stays null until the first child is added; Finish, FindChild and Count treat null as having
    /// no children.
    /// </summary>
    protected List<ArchiveNode> children;
    #endregion

    #region Constructors
    public PathNode() { }

    public PathNode(ArchiveReader archive) : base(archive)
    {
        RequireArchive(StringResources.GetString(922953393), 22, StringResources.GetString(923163566));
    }
    #endregion

    #region Methods

    #region Overrides Finish, GetKind
    /// <summary>
    /// Marks this node finished, then finishes the whole subtree recursively.
    /// </summary>
    public override void Finish()
    {
        isFinished = true;

        if (children != null)
            foreach (ArchiveNode child in children)
                child.Finish();
    }

    public override ValueKind GetKind()
    {
        return ValueKind.Branch;
    }
    #endregion

    #region Public

    public override bool HasChildName(string name)
    {
        RequireArchive(StringResources.GetString(922953393), 39, StringResources.GetString(922953281));
        return FindChild(name) != null;
    }

    /// <summary>
    /// Returns null when nothing matches. For a relative "a/b" split into [a, b], it finds the
    /// child named "a" and asks that child for "b".
    /// </summary>
    public override ArchiveNode FindChild(string path)
    {
        bool isRelative = false;
        List<string> parts = new List<string>();
        ArchiveReader archive = Archive;
        archive.SplitPath(path, ref isRelative, ref parts);

        // An absolute path asked of a non-root node restarts at the root, so it resolves the same
        // from any node.
        if (!isRelative && !IsRoot2())
            return GetRoot().FindChild(path);

        // With no segments, an absolute path means the root itself, and an empty relative path
        // finds nothing.
        if (parts.Count == 0)
        {
            if (isRelative)
                return null;

            return GetRoot();
        }

        if (children == null)
            return null;

        // Linear scan; the first child whose name equals the segment is taken.
        int index = 0;
        for (; index < children.Count; index++)
            if (parts[0] == children[index].GetChildName())
                break;

        if (index == children.Count)
            return null;

        if (parts.Count == 1)
            return children[index];

        // The rest is rejoined as a relative path, so the child searches below itself instead of
        // going back to the root.
        parts = parts.Skip(1).ToList();
        return children[index].FindChild(archive.JoinPath(true, parts));
    }

    public bool IsRoot2()
    {
        RequireArchive(StringResources.GetString(922953393), 90, StringResources.GetString(922955522));
        return Parent == null;
    }

    /// <summary>
    /// Same lookup as FindChild, but a missing path throws instead of returning null.
    /// </summary>
    public override ArchiveNode ResolveChild(string path)
    {
        RequireArchive(StringResources.GetString(922953393), 96, StringResources.GetString(922953265));
        ArchiveNode node = FindChild(path);
        if (node == null)
            throw new Exception();

        return node;
    }

    public ArchiveNode GetAt(int index)
    {
        RequireArchive(StringResources.GetString(922953393), 108, StringResources.GetString(922953265));
        if (index < 0 || index >= children.Count)
            throw new Exception();

        return children[index];
    }

    public long Count()
    {
        RequireArchive(StringResources.GetString(922953393), 118, StringResources.GetString(922957506));
        return children?.Count ?? 0;
    }

    /// <summary>
    /// A relative path is attached below this node, and an absolute one from the root.
    /// </summary>
    public override void AttachChild(string path, ArchiveNode node, bool createMissing = false)
    {
        RequireArchive(StringResources.GetString(922953393), 130, StringResources.GetString(922953255));
        bool isRelative = false;
        List<string> parts = new List<string>();
        Archive.SplitPath(path, ref isRelative, ref parts);

        if (isRelative)
        {
            AttachChild(parts, 0, node, createMissing);
            return;
        }

        GetRoot().AttachChild(parts, 0, node, createMissing);
    }

    /// <summary>
    /// index is the segment matched at this level. Each recursive call moves one segment deeper and
    /// passes the same parts list along.
    /// </summary>
    public override void AttachChild(List<string> parts, int index, ArchiveNode node, bool createMissing)
    {
        RequireArchive(StringResources.GetString(922953393), 148, StringResources.GetString(922953255));
        if (index == 0 && parts == null)
            throw new Exception();

        if ((children == null))
            children = new List<ArchiveNode>();

        foreach (ArchiveNode child in children)
        {
            if (parts[index] == child.GetChildName())
            {
                // The final segment already names a child, so a duplicate name throws rather than
                // replacing it.
                if (index == parts.Count - 1)
                    throw new Exception();

                // Descent passes createMissing on, so intermediates below an existing child are
                // created when it is set.
                child.AttachChild(parts, index + 1, node, createMissing);
                return;
            }
        }

        if (HasBranchAbove())
            throw new Exception();

        // Final segment with no clash: the node takes that segment as its name and is added here.
        if (index == parts.Count - 1)
        {
            node.SetParent(this, parts[index]);
            children.Add(node);
            return;
        }

        // A missing intermediate segment is an error unless createMissing is set.
        if (!createMissing)
            throw new Exception();

        // Builds a chain of new PathNodes, one for each remaining segment except the last, then
        // attaches the node under the deepest one. Example: parts [a, b, c] at index 0 with none
        // present creates a, then b under a, then places the node as c under b.
        ArchiveNode current = this;
        for (; index != parts.Count - 1; index++)
        {
            ArchiveNode intermediate = new PathNode(Archive);
            current.AttachChild(parts[index], intermediate, false);
            current = intermediate;
        }

        current.AttachChild(parts[index], node, false);
    }

    /// <summary>
    /// Only a position equal to the current child count is accepted, so this always appends. The
    /// new child is named by its index as decimal text, so the third child is "2".
    /// </summary>
    public virtual void AddAt(long position, ArchiveNode node)
    {
        RequireArchive(StringResources.GetString(922953393), 200, StringResources.GetString(922953255));
        int index = (int)position;

        if ((children == null))
            children = new List<ArchiveNode>();

        // The range check uses the long position, since the earlier int cast can wrap large
        // values.
        if (position < 0 || position > 0xFFFFFFFF || index > children.Count)
            throw new Exception();

        if (index != children.Count)
            throw new Exception();

        ArchiveReader currentArchive = GetArchive();
        ArchiveReader nodeArchive = node.GetArchive();
        // The node must come from the very same archive instance; the check compares references.
        if ((object)currentArchive != (object)nodeArchive)
            throw new Exception();

        string name = index.ToString();

        if (HasBranchAbove())
            throw new Exception();

        node.SetParent(this, name);
        children.Add(node);
    }

    public void Append(ArchiveNode node)
    {
        AddAt(Count(), node);
    }
    #endregion

    #endregion
}
#endregion
