/*
 * Holds a reflection MethodBase as variant kind 2. SetValue casts its argument, so anything that
 * is not a MethodBase throws InvalidCastException. AssignFrom accepts only another kind-2 variant
 * and throws ArgumentOutOfRangeException for any other kind. GetFunctionPointer goes through the
 * method handle and needs a method to have been set. Clone puts the same MethodBase in a new
 * holder.
 */
using System;

internal sealed class MethodVariant : VariantBase
{
    private System.Reflection.MethodBase method;

    public MethodVariant() : base(2) { }

    public System.Reflection.MethodBase GetMethod()
    {
        return method;
    }

    public void SetMethod(System.Reflection.MethodBase value)
    {
        method = value;
    }

    public IntPtr GetFunctionPointer()
    {
        return GetMethod().MethodHandle.GetFunctionPointer();
    }

    public override object GetValue()
    {
        return this.GetMethod();
    }

    public override void SetValue(object a)
    {
        this.SetMethod((System.Reflection.MethodBase)a);
    }

    public override VariantBase AssignFrom(VariantBase obj)
    {
        this.SetTag(obj.GetTag());
        int type = obj.GetKind();
        switch (type)
        {
            case 2:
                this.SetMethod(((MethodVariant)obj).GetMethod());
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return this;
    }

    public override VariantBase Clone()
    {
        MethodVariant mAttr = new MethodVariant();
        mAttr.SetMethod(method);
        mAttr.SetTag(this.GetTag());
        return mAttr;
    }
}
