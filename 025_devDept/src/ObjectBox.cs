/// <summary>
/// Holds any object reference as a value of kind 7. AssignFrom accepts a source of any kind by
/// taking its boxed GetValue result, and Clone copies the reference and the value type, not the
/// referenced object.
/// </summary>
internal sealed class ObjectBox : ValueBase
{
    private object value;

    public ObjectBox()
        : base(7)
    {
    }

    public object GetObject()
    {
        return value;
    }

    public void SetObject(object value)
    {
        this.value = value;
    }

    public override object GetValue()
    {
        return GetObject();
    }

    public override void SetValue(object value)
    {
        SetObject(value);
    }

    public override ValueBase AssignFrom(ValueBase value)
    {
        SetValueType(value.GetValueType());
        SetObject(value.GetValue());
        return this;
    }

    public override ValueBase Clone()
    {
        ObjectBox obj = new ObjectBox();
        obj.SetObject(value);
        obj.SetValueType(GetValueType());
        return obj;
    }
}
