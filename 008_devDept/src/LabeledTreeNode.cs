/*
 * A labeled node in an ErrorDetail tree: name, code and children go to the base class, and the
 * label is held here.
 */
using System;
using System.Collections.Generic;

internal sealed class LabeledTreeNode : ErrorDetail
{
    private readonly string label;

    public LabeledTreeNode(string name, int code, string providerName, IReadOnlyList<ErrorDetail> children)
        : base(name, code, children)
    {
        // A null providerName throws here, so GetLabel never returns null.
        label = providerName ?? throw new ArgumentNullException("providerName");
    }

    public string GetLabel()
    {
        return label;
    }

    public override string ToString()
    {
        return $"{GetLabel()}: {xxf()} [{xxc()}]";
    }
}
