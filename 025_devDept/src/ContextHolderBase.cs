/*
 * Abstract base that hands its public PageMetadata Config to EntityBase as the owner. Reassigning
 * Config therefore changes what GetOwner returns.
 */
using System.Reflection.Emit;
using System.Security;
using System.Runtime.Remoting;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

internal abstract class ContextHolderBase : EntityBase
{
    public PageMetadata Config = new PageMetadata();

    [SpecialName]
    public BindableBase GetConfig()
    {
        return Config;
    }

    BindableBase EntityBase.GetOwner() { return GetConfig(); }
}
