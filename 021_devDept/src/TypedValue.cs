/// <summary>
/// Abstract base for values that box and unbox their content and compare themselves with other
/// TypedValues. It passes its tag to TaggedValueBase and keeps a separate Type that stays null
/// until SetValueType is called.
/// </summary>
internal abstract class TypedValue : global::TaggedValueBase
{
    private global::System.Type valueType;

    public abstract object GetBoxed();

    public abstract void SetBoxed(object value);

    public abstract bool IsEqualTo(global::TypedValue other);

    public TypedValue(int tag) : base(tag)
    {
    }

    public global::System.Type GetValueType() => valueType;

    public void SetValueType(global::System.Type type) => valueType = type;
}
