/// <summary>
/// Visitor with empty default methods; subclasses override only the ones they need.
/// </summary>
internal class IndexVisitorBase
{
    public virtual void Visit(uint contour_id)
    {
        // Nothing to do.
    }

    public virtual void Visit(uint contour_id,uint contour_vertex)
    {
        // Nothing to do.
    }
}
