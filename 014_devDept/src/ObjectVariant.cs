/// <summary>
/// Holds any object as variant kind 11. AssignFrom accepts every kind and stores whatever the
/// source's GetValue returns, so the result is the source's value, not the source variant itself.
/// Clone shares that same reference together with the tag.
/// </summary>
internal sealed class ObjectVariant : VariantBase
{
    private object value;

    public ObjectVariant() : base(11) {}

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
        return this.GetObject();
    }

    public override void SetValue(object a)
    {
        this.SetObject(a);
    }

    public override VariantBase AssignFrom(VariantBase obj)
    {
        this.SetTag(obj.GetTag());
        this.SetObject(obj.GetValue());

        return this;
    }

    public override VariantBase Clone()
    {
        ObjectVariant sAttr = new ObjectVariant();
        sAttr.SetObject(this.value);
        sAttr.SetTag(this.GetTag());
        return sAttr;
    }
}
