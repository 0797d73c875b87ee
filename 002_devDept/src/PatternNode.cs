/*
 * Immutable tree node that pairs a PdfDictionary pattern with a span key. A node is either
 * variadic, with an optional repeat count, or a node with child nodes. Children are built first
 * and handed to the parent's constructor, which links them back through Parent. As a result a tree
 * is built bottom up, and IsRoot is true only for nodes never passed as a child.
 */
using System;
using System.Collections.Generic;

sealed class PatternNode
{
    #region Fields

    readonly PdfDictionary pattern;
    readonly CompositeKey span;
    readonly bool isVariadic;
    readonly int? repeatCount;
    readonly IReadOnlyList<PatternNode> children;
    PatternNode parent;

    #endregion

    #region internal PatternNode(PdfDictionary @object, CompositeKey pos, bool isEnum, int? suppress, IReadOnlyList<PatternNode> methodCall)

    /// <summary>
    /// The pattern and the children list must both be non-null. A variadic node must have no
    /// children, and a non-variadic node must have no repeat count; breaking either rule throws
    /// ArgumentException before any Parent is set. A node passed to two parents keeps the later one
    /// as its Parent.
    /// </summary>
    internal PatternNode(PdfDictionary @object, CompositeKey pos, bool isEnum, int? suppress, IReadOnlyList<PatternNode> methodCall)
    {
        this.pattern = @object ?? throw new ArgumentNullException(nameof(@object));
        this.span = pos;
        this.isVariadic = isEnum;
        this.repeatCount = suppress;
        this.children = methodCall ?? throw new ArgumentNullException(nameof(methodCall));

        if (this.IsVariadic() && this.Children.Count > 0)
        {
            throw new System.ArgumentException("'methodCall' must be empty when 'isEnum' is true.", nameof(methodCall));
        }
        else if (!this.IsVariadic() && suppress.HasValue)
        {
            throw new System.ArgumentException("'suppress' must be empty when 'isEnum' is false.", nameof(suppress));
        }

        foreach (PatternNode child in this.Children)
        {
            child.Parent = this;
        }
    }

    #endregion

    #region public PdfDictionary Pattern { get; }

    [NonLocalized]
    public PdfDictionary Pattern => this.pattern;

    #endregion

    #region GetSpan()

    public CompositeKey GetSpan()
    {
        return this.span;
    }

    #endregion

    #region IsVariadic()

    public bool IsVariadic()
    {
        return this.isVariadic;
    }

    #endregion

    #region GetRepeatCount()

    public int? GetRepeatCount()
    {
        return this.repeatCount;
    }

    #endregion

    #region public IReadOnlyList<PatternNode> Children { get; }

    [NonLocalized]
    public IReadOnlyList<PatternNode> Children => this.children;

    #endregion

    #region public PatternNode Parent { get; private set; }

    /// <summary>
    /// This item is part of another when nonnull.
    /// </summary>
    [DebugHidden]
    public PatternNode Parent
    {
        get
        {
            return this.parent;
        }

        private set
        {
            this.parent = value;
        }
    }

    #endregion

    #region public bool IsRoot()

    public bool IsRoot()
    {
        return this.Parent == null;
    }

    #endregion

    #region public override string ToString()

    /// <summary>
    /// Variadic nodes print their repeat count, which is blank when null. Other nodes print their
    /// child count, for example "Invoke 2 time(s), " followed by the pattern.
    /// </summary>
    public override string ToString()
    {
        return this.IsVariadic() ? $"Enum #{this.GetRepeatCount()}, {Pattern}" : $"Invoke {this.Children.Count} time(s), {Pattern}";
    }

    #endregion
}
