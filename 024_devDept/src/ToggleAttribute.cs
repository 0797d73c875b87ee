/*
 * Attribute for properties that carries one boolean, set by the constructor and read through Flag.
 */
using System;

[AttributeUsage(AttributeTargets.Property)]
internal sealed class ToggleAttribute : Attribute
{
    private bool _flag;

    public ToggleAttribute(bool flag)
    {
        SetFlag(flag);
    }

    public bool Flag()
    {
        return _flag;
    }

    private void SetFlag(bool flag)
    {
        _flag = flag;
    }
}
