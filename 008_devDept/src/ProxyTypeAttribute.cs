/*
 * Attaches a proxy type to an interface. GetFromType returns null when the given type has no such
 * attribute.
 */
using System;
using System.Diagnostics;
using System.Reflection;

[AttributeUsage(AttributeTargets.Interface)]
internal sealed class ProxyTypeAttribute : Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Type proxyType;

    public ProxyTypeAttribute(Type proxyType)
    {
        this.proxyType = proxyType;
    }

    public Type ProxyType()
    {
        return proxyType;
    }

    public static ProxyTypeAttribute GetFromType(Type type)
    {
        return type.GetTypeInfo().GetCustomAttribute<ProxyTypeAttribute>();
    }
}
