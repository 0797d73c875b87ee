/// <summary>
/// Abstract ManagedPointer that keeps a System.Type next to its type code and leaves raw value
/// access and equivalence checks to subclasses.
/// </summary>
internal abstract class TypedSlotBase : ManagedPointer {
    private System.Type targetType;

    public abstract object GetRawValue();

    public abstract void SetRawValue(object value);

    public abstract bool IsEquivalentTo(TypedSlotBase other);

    public TypedSlotBase(int typeCode) : base(typeCode) {
    }

    public System.Type GetTargetType() {
        return targetType;
    }

    public void SetTargetType(System.Type type) {
        targetType = type;
    }
}
