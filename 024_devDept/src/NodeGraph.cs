using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
/// <summary>
/// A tree node over a page-structure dictionary. Terminal nodes carry an index and may not have
/// children.
/// </summary>
internal sealed class NodeGraph
    {
    private readonly PropertyMap source;
    private readonly PageKey mode;
    private readonly bool isTerminal;
    private int? terminalIndex;
    private IReadOnlyList<NodeGraph> children;
    private NodeGraph parent;

    /// <summary>
    /// The source must be non-null. A non-terminal node passed an index throws.
    /// </summary>
    internal NodeGraph(PropertyMap source, PageKey mode, bool isTerminal, int? terminalIndex) {
        this.source = source ?? throw new System.ArgumentNullException(StringTable.GetString(873921110));
        this.mode = mode;
        this.isTerminal = isTerminal;
        SetTerminalIndex(terminalIndex);
        if (!IsTerminal()) {
            if (GetTerminalIndex()
               .HasValue) {
                throw new System.ArgumentException(StringTable.GetString(873921117), StringTable.GetString(873921171));
                }
            }
        }

    [NonLocalized]
    public PropertyMap Source =>
        source;

    public PageKey GetMode() {
        return mode;
        }

    public bool IsTerminal() {
        return isTerminal;
        }

    public int? GetTerminalIndex() {
        return terminalIndex;
        }

    internal void SetTerminalIndex(int? index) {
        terminalIndex = index;
        }

    [NonLocalized]
    public IReadOnlyList<NodeGraph> Children {
        get =>
            children;
        private set { children = value; }
        }

    [AllowNull]
    public NodeGraph Parent {
        get =>
            parent;
        private set { parent = value; }
        }

    /// <summary>
    /// True until the node is passed to some parent's AddChildren.
    /// </summary>
    public bool IsRoot() {
        return Parent == null;
        }

    /// <summary>
    /// Replaces the child list rather than appending to it, and points each child's Parent at this
    /// node. Returns this for chaining.
    /// </summary>
    internal NodeGraph AddChildren(IReadOnlyList<NodeGraph> i) {
        Children = i ?? throw new System.ArgumentNullException(StringTable.GetString(873921182));
        if (IsTerminal() && Children.Count > 0) {
            throw new System.ArgumentException(StringTable.GetString(873921157), StringTable.GetString(873921238));
            }

        foreach (NodeGraph child in Children) {
            child.Parent = this;
            }

        return this;
        }

    public override string ToString() {
        if (IsTerminal()) {
            return string.Format(StringTable.GetString(873921245), GetTerminalIndex(), Source);
            }

        return string.Format(StringTable.GetString(873921335), Children.Count, Source);
        }
    }
