/*
 * Provides the base for nodes of a tree that is built over an open ArchiveReader. Each node keeps
 * the reader, its parent and the name it was attached under, and most queries first check that the
 * reader still has a file handle. A node starts unfinished. SetParent links it exactly once, and
 * the node inherits a finished parent's state. Subclasses supply attaching, matching, name lookup
 * and record reading, and the defaults here throw. Tree walks go up through Parent to find the
 * root or a branching ancestor, or down through ALL and SEQ children while counting the leaf-kind
 * nodes they pass.
 */
using System;
using System.Collections.Generic;

abstract class ArchiveNode
{
    /// <summary>
    /// Set only by the constructor that takes a reader; the checked queries below call IsOpen on
    /// it.
    /// </summary>
    protected ArchiveReader Archive;
    protected bool isFinished;
    protected ArchiveNode Parent;
    string childName;

    public abstract ValueKind GetKind();
    /// <summary>
    /// The default throws, so any subclass that takes part in matching must override this.
    /// </summary>
    public virtual bool MatchesNode(ArchiveNode compatibleStack) { throw new Exception(); }
    public virtual bool HasChildName(string localName) { throw new Exception(); }
    public virtual void CollectNames(HashSet<string> localNames, ArchiveNode compatibleStack) { }
    public virtual void ReadRecord(ArchiveReader context, PagedFile midi, int level, char[] naggingMsg) { throw new Exception(); }

    public ArchiveNode() { }

    /// <summary>
    /// The reader must already be open, because RequireArchive throws at once otherwise.
    /// </summary>
    public ArchiveNode(ArchiveReader context)
    {
        Archive = context;
        isFinished = false;
        RequireArchive(StringResources.GetString(922955660), 37, StringResources.GetString(923163566));
    }

    public virtual void AttachChild(string localName, ArchiveNode child, bool aChildIsIgnored)
    {
        throw new Exception();
    }

    public virtual void AttachChild(List<string> fqgi, int level, ArchiveNode child, bool aChildIsIgnored)
    {
        throw new Exception();
    }

    /// <summary>
    /// Throws when the reader holds no file handle; callers pass location strings alongside.
    /// </summary>
    public void RequireArchive(string file, int line, string func)
    {
        if (!Archive.IsOpen())
        {
            throw new Exception();
        }
    }
    public virtual void Finish()
    {
        isFinished = true;
    }

    /// <summary>
    /// A node can be linked only once: a second call, or a call on a finished node, throws. A child
    /// linked under a finished parent is finished immediately, so nothing added below a finished
    /// tree stays open.
    /// </summary>
    public void SetParent(ArchiveNode parent, string parentLocalName)
    {
        if (this.Parent != null || this.isFinished) { throw new Exception(); }
        this.Parent = parent;
        this.childName = parentLocalName;
        if (this.Parent.IsFinished())
        {
            Finish();
        }
    }

    public bool IsFinished()
    {
        RequireArchive(StringResources.GetString(922955660), 80, StringResources.GetString(922955557));
        return isFinished;
    }

    public string GetChildName()
    {
        RequireArchive(StringResources.GetString(922955660), 86, StringResources.GetString(922955540));
        return childName;
    }

    /// <summary>
    /// Follows Parent links to the top; a node with no parent is its own root.
    /// </summary>
    public ArchiveNode GetRoot()
    {
        ArchiveNode op = this;
        while (op.Parent != null)
        {
            op = op.Parent;
        }
        return op;
    }

    public virtual ArchiveNode FindChild(string localName)
    {
        return null;
    }

    public ArchiveReader GetArchive()
    {
        return Archive;
    }

    /// <summary>
    /// Only ancestors are examined, not this node. The walk returns true at the first CHOICE
    /// ancestor, or at a SEQ ancestor that is not read-only and has more than one child. For
    /// example, a leaf under a writable SEQ with two children gives true, and a leaf under a chain
    /// of ALL nodes gives false.
    /// </summary>
    public bool HasBranchAbove()
    {
        ArchiveNode stack = this;
        while (!stack.IsRoot())
        {
            stack = stack.Parent;
            switch (stack.GetKind())
            {
                case ValueKind.BASE_T_SEQ:
                    var gcl = stack as ReadOnlyNode;
                    if (!gcl.IsReadOnly() && gcl.Count() > 1)
                    {
                        return true;
                    }
                    break;
                case ValueKind.BASE_T_CHOICE:
                    return true;
            }
        }
        return false;
    }

    public bool IsRoot()
    {
        RequireArchive(StringResources.GetString(922955660), 141, StringResources.GetString(922955522));
        return Parent == null;
    }

    /// <summary>
    /// Every component must share the first component's writer, carry a name not already seen in
    /// the list, and be a child name this node accepts; the first breach throws. For example, the
    /// names "a", "b", "a" throw at the third entry. Unless checkPatternOnly is set, the gathered
    /// names are then handed to CollectNames.
    /// </summary>
    public void RegisterNames(List<BufferAttribute> components, bool checkPatternOnly)
    {
        HashSet<string> hset = new HashSet<string>();
        for (int index = 0; index < components.Count; index++)
        {
            string localName = components[index].Data.GetName();
            if (components[index].Data.GetWriter() != components[0].Data.GetWriter())
            {
                throw new Exception();
            }

            if (!hset.Add(localName))
            {
                throw new Exception();
            }

            if (!this.HasChildName(localName))
            {
                throw new Exception();
            }
        }
        if (!checkPatternOnly)
        {
            CollectNames(hset, this);
        }
    }

    /// <summary>
    /// Rejects a path that the splitter reports as absolute, then passes the lookup to the tree's
    /// root container.
    /// </summary>
    public virtual ArchiveNode ResolveChild(string fqgi)
    {
        ValidateSingleName(fqgi);
        return GetContainer().ResolveChild(fqgi);
    }

    /// <summary>
    /// The root must be of ALL or SEQ kind; any other root kind throws.
    /// </summary>
    public ArchiveNode GetContainer()
    {
        ArchiveNode st = this.GetRoot();
        switch (st.GetKind())
        {
            case ValueKind.BASE_T_ALL:
            case ValueKind.BASE_T_SEQ:
                break;
            default:
                throw new Exception();
        }
        return st;
    }

    /// <summary>
    /// Splitting also validates every step, so a bad name or an unbound prefix throws here as well.
    /// </summary>
    public bool ValidateSingleName(string fqgi)
    {
        RequireArchive(StringResources.GetString(922955660), 205, StringResources.GetString(922955509));
        bool isAbsolute = false;
        List<string> dirs = new List<string>();
        Archive.SplitPath(fqgi, ref isAbsolute, ref dirs);
        if (isAbsolute)
        {
            throw new Exception(StringResources.GetString(922955479));
        }
        return false;
    }

    /// <summary>
    /// Searches depth-first and returns true as soon as otherStack is this node or is reached
    /// through ALL or SEQ children. Each choice, element, flag or nsdecl node that is passed and is
    /// not the target adds one to matches and is not descended into. For example, a SEQ whose
    /// children are [ELEM, ELEM, target] adds 2 and returns true. The count accumulates into the
    /// caller's value and is never reset.
    /// </summary>
    public bool ReachesNode(ArchiveNode otherStack, ref ulong matches)
    {
        if (this == otherStack)
        {
            return true;
        }

        switch (this.GetKind())
        {
            case ValueKind.BASE_T_ALL:
                {
                    PathNode context = this as PathNode;

                    long size = context.Count();
                    for (int index = 0; index < size; index++)
                    {
                        if (context.GetAt(index).ReachesNode(otherStack, ref matches))
                        {
                            return true;
                        }
                    }
                    break;
                }
            case ValueKind.BASE_T_SEQ:
                {
                    ReadOnlyNode gcl = this as ReadOnlyNode;

                    long size = gcl.Count();
                    for (int index = 0; index < size; index++)
                    {
                        if (gcl.GetAt(index).ReachesNode(otherStack, ref matches))
                        {
                            return true;
                        }
                    }
                    break;
                }
            case ValueKind.BASE_T_CHOICE:
            case ValueKind.BASE_T_ELEM:
            case ValueKind.BASE_T_RFLAG:
            case ValueKind.BASE_T_CFLAG:
            case ValueKind.BASE_T_NSDECL:
                matches += 1;
                break;
        }
        return false;
    }
}
