/// <summary>
/// Wraps one ElementContext, set once by the protected constructor and returned unchanged by
/// GetResource.
/// </summary>
internal class ResourceHolder2
{
    private readonly ElementContext resource;


    protected ResourceHolder2(ElementContext factory)
    {
        resource = factory;
    }


    public ElementContext GetResource()
    {
        return resource;
    }
}
