/*
 * Wraps a MethodBase as a value of kind 21. The method itself is exposed as the object value, and
 * its native entry point is available through the runtime method handle. Assignment accepts only
 * another value of the same kind.
 */
using System;
using System.Reflection;

internal sealed class MethodValue : ValueBase
{
    private MethodBase method;

    public MethodValue()
        : base(21)
    {
    }

    public MethodBase GetMethod()
    {
        return method;
    }

    public void SetMethod(MethodBase value)
    {
        method = value;
    }

    /// <summary>
    /// Returns the address of the method's native code from its RuntimeMethodHandle; a method must
    /// have been set first.
    /// </summary>
    public nint GetMethodPointer()
    {
        return GetMethod().MethodHandle.GetFunctionPointer();
    }

    public override object GetValue()
    {
        return GetMethod();
    }

    public override void SetValue(object value)
    {
        SetMethod((MethodBase)value);
    }

    public override ValueBase AssignFrom(ValueBase value)
    {
        // The value type is copied before the kind check, so a rejected source still overwrites
        // it.
        SetValueType(value.GetValueType());
        if (value.GetKind() == GetKind())
        {
            SetMethod(((MethodValue)value).GetMethod());
            return this;
        }
        throw new ArgumentOutOfRangeException();
    }

    public override ValueBase Clone()
    {
        MethodValue obj = new MethodValue();
        obj.SetMethod(method);
        obj.SetValueType(GetValueType());
        return obj;
    }
}
