using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

internal sealed class WrappedRef : ManagedResource<DocumentHandle>
{
    public static implicit operator DocumentHandle(WrappedRef wrapped)
    {
        // A null wrapper converts to null rather than throwing.
        return wrapped == null ? null : wrapped.Resource();
    }

    public WrappedRef(DocumentHandle resource, ResourceOwner owner, string name) : base(resource, owner, name)
    {
    }
}
