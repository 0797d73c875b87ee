/*
 * Typed base over NativeBufferedCommands that turns single-item reads and writes into calls on
 * three abstract batch methods. Each call passes a layer array or list with its count, or null
 * with zero.
 */
using System;

internal abstract class ElementBuffer<T> : NativeBufferedCommands where T : NativeObject2
{
    internal abstract void ApplyBatch(T item, ShaderLayer[] layers, int count);

    internal abstract void WriteElements(T item, TypedList<ShaderLayer> layers, int count);

    internal abstract void ReadElements(out T item, ShaderLayer[] layers, ref int count);

    protected ElementBuffer(nint handle)
        : base(handle)
    {
    }

    public T ReadElement()
    {
        int count = 0;
        ReadElements(out var item, null, ref count);
        return item;
    }

    /// <summary>
    /// count goes in by ref as layers.Length; any value the implementation writes back is dropped,
    /// and only the item is returned.
    /// </summary>
    public T ReadElement(ShaderLayer[] layers)
    {
        int count = layers.Length;
        ReadElements(out var item, layers, ref count);
        return item;
    }

    public void WriteElement(T item)
    {
        WriteElements(item, null, 0);
    }

    public void WriteElement(T item, ShaderLayer[] layers)
    {
        // This array overload calls ApplyBatch, while the other two write overloads call
        // WriteElements.
        ApplyBatch(item, layers, (layers == null) ? 0 : layers.Length);
    }

    public void WriteElement(T item, TypedList<ShaderLayer> layers)
    {
        WriteElements(item, layers, (layers == null) ? 0 : layers.kzi());
    }

    public override void ApplyBatch(NativeObject2 item, ShaderLayer[] layers, int count)
    {
        // Bridges the untyped override to the typed one; an item that is not a T makes the cast
        // throw InvalidCastException.
        ApplyBatch((T)item, layers, count);
    }

    internal override void SetRangePointers(int start, int count, nint source, nint target)
    {
        throw new NotSupportedException();
    }
}
