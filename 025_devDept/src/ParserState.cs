/*
 * Mutable value type bundling counters, characters, strings, BlockInfo references, three Vec3Store
 * values with a Vec3Store array, and minimum, maximum and average doubles, plus an owner reference
 * exposed to BindableBase. Every field is marked DebuggerBrowsable Never, so debugger variable
 * windows list none of them. As a struct, assigning or passing it copies every field;
 * reference-typed fields such as the arrays and strings still point at the same objects.
 */
using System.Diagnostics;

internal struct ParserState : BindableBase
{
    /// <summary>
    /// Read and written only through GetOwner and SetOwner, which the BindableBase root-node
    /// members forward to.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private OwnerRef owner;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ParseKind Kind;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Offset;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Current;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Vec3Store[] Points;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BlockInfo Head;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint BlockCount;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BlockInfo[] Blocks;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Start;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint End;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Text;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BlockInfo Tail;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Index;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Delimiter;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Line;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Column;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BlockInfo Parent;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Depth;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Vec3Store First;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Vec3Store Second;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Vec3Store Third;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Minimum;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Maximum;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Average;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Label;

    public OwnerRef GetOwner()
    {
        return owner;
    }

    /// <summary>
    /// On a struct this changes only the instance it is called on, so a copy taken beforehand, such
    /// as an element read by value, keeps its old owner.
    /// </summary>
    public void SetOwner(OwnerRef value)
    {
        owner = value;
    }

    /// <summary>
    /// Explicit interface members, reachable only through a BindableBase reference; calling them on
    /// a boxed copy leaves the original value unchanged.
    /// </summary>
    OwnerRef BindableBase.GetRootNode() { return GetOwner(); }
    void BindableBase.SetRootNode(OwnerRef value) { SetOwner(value); }
}
