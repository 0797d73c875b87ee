/*
 * Attaches a Type to an interface. ReadFrom returns that attribute from a type, or null when the
 * type carries none, and GetTargetType gives the stored Type.
 */
using System;
using System.Diagnostics;
using System.Reflection;


[AttributeUsage(AttributeTargets.Interface)]
internal sealed class ProxyStubAttribute : Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Type targetType;

    public ProxyStubAttribute(Type targetType)
    {
        this.targetType = targetType;
    }

    public Type GetTargetType()
    {
        return targetType;
    }

    public static ProxyStubAttribute ReadFrom(Type type)
    {
        return type.GetTypeInfo().GetCustomAttribute<ProxyStubAttribute>();
    }
}
