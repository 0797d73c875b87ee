using System;
using System.Collections.Generic;
using System.Collections;

internal sealed class ResolvableItem : Element2
{
    private int targetId;
    internal ActivationState resolvedTarget;

    /// <summary>
    /// The constructor runs one step of ResolveState. With lpr at Initial, that step parses the
    /// target id and leaves the state at Parsed.
    /// </summary>
    internal ResolvableItem(int id, string name, string text, Hashtable table)
        : base(id, name, text, table)
    {
        this.targetId = -1;
        this.resolvedTarget = null;
        this.ResolveState();
    }

    /// <summary>
    /// Advances a state machine on lpr by one step per call. Initial parses the id from lpv. Parsed
    /// looks the id up and moves to Resolved only if the found element is an ActivationState.
    /// Resolved just marks lpw true again. lpw is true only once a target is found.
    /// </summary>
    internal override void ResolveState()
    {
        this.lpw = false;
        switch (this.lpr)
        {
            case ParseState.Initial:
                {
                    string source = this.lpv;
                    string oldValue = string.Empty;
                    int parsedId = -1;
                    // Splits off the first top-level comma-separated piece, trims it and drops its
                    // first character. The second split, on the next line group, yields the id
                    // text.
                    ValueTextHelper.SplitTopLevelComma(ref source, ref oldValue);
                    oldValue = oldValue.Trim();
                    oldValue = oldValue.Remove(0, 1);
                    ValueTextHelper.SplitTopLevelComma(ref source, ref oldValue);
                    oldValue = oldValue.Trim();
                    oldValue = oldValue.Remove(0, 1);
                    // If parsing fails, TryParse sets parsedId to 0, so the target id becomes 0
                    // rather than staying -1.
                    int.TryParse(oldValue, out parsedId);
                    this.targetId = parsedId;
                    this.lpw = false;
                    this.lpr = ParseState.Parsed;
                    return;
                }
            case ParseState.Parsed:
                {
                    Element2 element = this.lqf(this.targetId, this.lpx);
                    this.resolvedTarget = (element as ActivationState);
                    if (this.resolvedTarget != null)
                    {
                        this.lpw = true;
                        this.lpr = ParseState.Resolved;
                        return;
                    }
                    break;
                }
            case ParseState.Resolved:
                this.lpw = true;
                break;
            default:
                return;
        }
    }
}
