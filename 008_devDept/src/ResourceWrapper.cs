/// <summary>
/// Managed wrapper for a ResourceBlob that converts implicitly to the blob itself or to a byte
/// array; a null wrapper converts to null either way.
/// </summary>
internal sealed class ResourceWrapper : ManagedResource<ResourceBlob>
{
    public ResourceWrapper(ResourceBlob resource, ResourceOwner owner, string name) : base(resource, owner, name)
    {
    }
    public static implicit operator ResourceBlob(ResourceWrapper wrapper)
    {
        if (wrapper == null)
        {
            return null;
        }
        return wrapper.Resource();
    }
    public static implicit operator byte[](ResourceWrapper wrapper)
    {
        // The byte array is a cast of the blob that Resource returns.
        return (byte[])(wrapper != null ? wrapper.Resource() : null);
    }
}
