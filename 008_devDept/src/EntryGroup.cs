/*
 * A list of content elements that also records how the group starts and ends. The start is either
 * cleared or appended, with an owning path kind and a start cache. The end is an optional
 * terminator with its own settings and an end cache. Clone builds a new empty group and carries
 * over only the state that matches the current start and end flags.
 */
using System.Collections.Generic;

internal sealed class EntryGroup : List<ContentElement>
{
    private PathKind OwnerBlock;
    private bool Cleared;
    private bool Appended;
    private IColorSource StartCache;
    private bool Terminator;
    private IColorSource EndCache;
    private decimal Offset;
    private WeightSet? StyleKind;
    private LineCapStyle LayoutMode;
    private LineJoin2 TargetContext;
    private string Label;

    public EntryGroup()
    {
    }

    public PathKind GetOwnerBlock() => OwnerBlock;

    private void SetOwnerBlock(PathKind value) => OwnerBlock = value;

    public bool IsCleared() => Cleared;

    private void SetIsCleared(bool value) => Cleared = value;

    public bool IsAppended() => Appended;

    private void SetIsAppended(bool value) => Appended = value;

    public IColorSource GetStartCache() => StartCache;

    internal void SetStartCache(IColorSource value) => StartCache = value;

    public bool HasTerminator() => Terminator;

    private void SetHasTerminator(bool value) => Terminator = value;

    public IColorSource GetEndCache() => EndCache;

    internal void SetEndCache(IColorSource value) => EndCache = value;

    public decimal GetOffset() => Offset;

    internal void SetOffset(decimal value) => Offset = value;

    public WeightSet? GetStyleKind() => StyleKind;

    internal void SetStyleKind(WeightSet? value) => StyleKind = value;

    public LineCapStyle GetLayoutMode() => LayoutMode;

    internal void SetLayoutMode(LineCapStyle value) => LayoutMode = value;

    public LineJoin2 GetTargetContext() => TargetContext;

    internal void SetTargetContext(LineJoin2 value) => TargetContext = value;

    public string GetLabel() => Label;

    internal void SetLabel(string value) => Label = value;

    /// <summary>
    /// Resets the appended and terminator flags but leaves the cached values and settings as they
    /// were.
    /// </summary>
    public void StartCleared(PathKind ownerBlock)
    {
        SetIsAppended(false);
        SetHasTerminator(false);
        SetIsCleared(true);
        SetOwnerBlock(ownerBlock);
    }

    /// <summary>
    /// Unlike StartCleared, this leaves Cleared and the terminator flag untouched, so calling it
    /// after StartCleared leaves both Cleared and Appended true.
    /// </summary>
    public void StartAppended(PathKind ownerBlock)
    {
        SetIsAppended(true);
        SetOwnerBlock(ownerBlock);
    }

    public void MarkTerminated()
    {
        SetHasTerminator(true);
    }

    /// <summary>
    /// Creates an empty group that carries over the state of this group.
    /// </summary>
    internal EntryGroup Clone()
    {
        EntryGroup copy = new EntryGroup();
        // When the source is cleared, only the owner block is copied, even if Appended was set
        // later. Label is not copied in any branch.
        if (IsCleared())
        {
            copy.StartCleared(GetOwnerBlock());
        }
        else
        {
            if (IsAppended())
            {
                copy.StartAppended(GetOwnerBlock());
                copy.SetStartCache(GetStartCache());
            }

            // Terminator settings are copied independently of the appended branch, so a group that
            // is neither cleared nor appended still passes on its end state.
            if (HasTerminator())
            {
                copy.MarkTerminated();
                copy.SetLayoutMode(GetLayoutMode());
                copy.SetStyleKind(GetStyleKind());
                copy.SetTargetContext(GetTargetContext());
                copy.SetOffset(GetOffset());
                copy.SetEndCache(GetEndCache());
            }
        }

        return copy;
    }

    /// <summary>
    /// The bounds come from the static ContentElement.GetBounds over this group's elements, and the
    /// result can be null.
    /// </summary>
    public PdfRectangle? ComputeBounds()
    {
        return ContentElement.GetBounds(this);
    }
}
