/// <summary>
/// Holds an unsigned 16-bit value and two character fields with an owner reference, which
/// BindableBase reaches through its explicit root-node methods.
/// </summary>
internal sealed class CodeRange : BindableBase
{
    private OwnerRef owner;
    public ushort Value;
    public char Parity;
    public char Negative;

    public CodeRange()
    {
    }

    public OwnerRef GetOwner()
    {
        return owner;
    }

    public void SetOwner(OwnerRef value)
    {
        owner = value;
    }

    OwnerRef BindableBase.GetRootNode() { return GetOwner(); }
    void BindableBase.SetRootNode(OwnerRef value) { SetOwner(value); }
}
