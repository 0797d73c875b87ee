/// <summary>
/// Cursor that holds a height, a first Body, an owner and an active flag that starts true. When an
/// owner is given, its id becomes Height. The static Empty cursor has no owner and height -1.
/// </summary>
internal sealed class NodeCursor
{
    public static readonly NodeCursor Empty;
    internal int Height;
    internal int Index;
    internal PlanePoint Owner;
    internal Body First;
    internal bool IsActive;
    static NodeCursor()
    {
        Empty = new NodeCursor((PlanePoint)null);
        Empty.Height = -1;
    }
    public NodeCursor(PlanePoint owner) : this(owner, (Body)null)
    {
    }
    public NodeCursor(PlanePoint owner, Body first)
    {
        Owner = owner;
        First = first;
        IsActive = true;
        if (owner != (PlanePoint)null)
        {
            Height = owner.GetId();
        }
    }
    public int GetHeight()
    {
        return Height;
    }
    public void SetHeight(int value)
    {
        Height = value;
    }
    public Body GetFirst()
    {
        return First;
    }
    public void SetFirst(Body value)
    {
        First = value;
    }
    public bool IsActive2()
    {
        return IsActive;
    }
    public void SetActive(bool value)
    {
        IsActive = value;
    }
    public System.Collections.Generic.IEnumerable<Body> EnumerateChildren()
    {
        Body current = GetFirst();
        // Follows GetNext from First and stops on reaching a body with First's index, so First
        // must be non-null and the chain must lead back to that index, or enumeration never ends.
        int startId = current.GetIndex();
        do
        {
            yield return current;
            current = current.GetNext();
        }
        while (current.GetIndex() != startId);
    }
    public override string ToString()
    {
        return string.Format(StringResources.GetString(923196754), Height);
    }
}
