/// <summary>
/// Tracks a cursor over nodes: a position, a depth, a source handle, a parent node and an active
/// flag, with get/set pairs for most of them. Constructors copy the position from the source handle
/// and start the cursor active, while the static Empty instance has no source and position -1.
/// </summary>
internal sealed class NodeCursor {
    public static readonly NodeCursor Empty;

    internal int Position;
    internal int Depth;
    internal Handle Source;
    internal ParentNode Parent;

    internal bool IsActive;

    static NodeCursor() {
        // Empty is built with no source, so the constructor leaves Position at 0 before it is
        // overwritten with -1 here.
        Empty = new NodeCursor((Handle) null);
        Empty.Position = -1;
    }

    public NodeCursor(Handle source) : this(source, (ParentNode) null) {
    }

    public NodeCursor(Handle source, ParentNode parent) {
        Source = source;
        Parent = parent;
        IsActive = true;
        bool hasSource = source != (Handle) null;

        // Without a source, Position keeps its default of 0.
        if (hasSource) {
            Position = source.ysf();
        }
    }

    public int GetPosition() {
        int result = Position;
        return result;
    }

    public void SetPosition(int position) {
        Position = position;
    }

    public ParentNode GetParent() {
        ParentNode result = Parent;
        return result;
    }

    public void SetParent(ParentNode parent) {
        Parent = parent;
    }

    public bool GetIsActive() {
        bool result = IsActive;
        return result;
    }

    public void SetIsActive(bool isActive) {
        IsActive = isActive;
    }

    public override string ToString() {
        // The format string is looked up at runtime by numeric id and filled with Position as its
        // only argument.
        string result = string.Format(StringResolver.GetString(-436542462), (object)Position);
        return result;
    }
}
