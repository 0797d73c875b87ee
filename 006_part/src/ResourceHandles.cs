/*
 * Wraps raw native pointers in sealed, typed classes built on NativeComObject. Each class has a
 * pointer constructor and an explicit IntPtr cast that gives null for a zero pointer. BindingArray
 * also adds single-item and bulk overloads that all lead into three-argument GetItems and SetItems
 * calls, using -1 as the slot index when none is given.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class ResourceHandle : NativeComObject<ResourceRecord>
{
    public ResourceHandle(IntPtr nativePointer) : base(nativePointer) { }

    public static explicit operator ResourceHandle(IntPtr input)
    {
        // A zero pointer becomes null instead of a wrapper around nothing, so the caller can cast
        // a native result and then test it for null.
        if (input != IntPtr.Zero)
            return new ResourceHandle(input);
        else
            return null;
    }

}

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed partial class BindingArray : NativeComObject<BufferView>
{
    public BindingArray(IntPtr nativePointer) : base(nativePointer) { }
	/// <summary>
	/// Allocates the result array here and lets the three-argument overload fill it. A count of
	/// zero gives an empty array, and a negative count throws OverflowException when the array is
	/// created.
	/// </summary>
	public BindingSlot[] GetItems(Int32 start, Int32 count)
    {
        var items = new BindingSlot[count];
        this.GetItems(start, count, items);

        return items;
    }
    public void SetItem(Int32 index, BindingSlot item)
    {
        // -1 is the slot index passed when the caller supplies none.
        this.SetItem(index, item, -1);
    }

    public void SetItem(Int32 index, BindingSlot item, Int32 slotIndex)
    {
        // Wrapping the item and its slot in one-element arrays lets single and bulk updates share
        // one call.
        this.SetItems(index, new BindingSlot[] { item }, new Int32[] { slotIndex });
    }

    public void SetItems(Int32 index, BindingSlot[] items)
    {
        // Builds a slot array parallel to items and fills it with -1. For example, three items
        // give {-1, -1, -1}.
        var slotIndices = new Int32[items.Length];
        for (Int32 i = 0; i < items.Length; i++)
            slotIndices[i] = -1;
        this.SetItems(index, items, slotIndices);
    }

    public static explicit operator BindingArray(IntPtr input)
    {
        if (input != IntPtr.Zero)
            return new BindingArray(input);
        else
            return null;
    }

}

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class FenceHandle : NativeComObject<QueryHandle>
{
    public FenceHandle(IntPtr nativePointer) : base(nativePointer) { }

    public static explicit operator FenceHandle(IntPtr input)
    {
        if (input != IntPtr.Zero)
            return new FenceHandle(input);
        else
            return null;
    }

}

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class TextureHandle : NativeComObject<Surface>
{
    public TextureHandle(IntPtr nativePointer) : base(nativePointer) { }

    public static explicit operator TextureHandle(IntPtr input)
    {
        if (input != IntPtr.Zero)
            return new TextureHandle(input);
        else
            return null;
    }

}

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class SamplerHandle : NativeComObject<ColorTarget>
{
    public SamplerHandle(IntPtr nativePointer) : base(nativePointer) { }

    public static explicit operator SamplerHandle(IntPtr input)
    {
        if (input != IntPtr.Zero)
            return new SamplerHandle(input);
        else
            return null;
    }

}

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class ShaderHandle : NativeComObject<DeviceContext>
{
    public ShaderHandle(IntPtr nativePointer) : base(nativePointer) { }

    /// <summary>
    /// Follows the same zero-to-null rule as the other casts.
    /// </summary>
    public static explicit operator ShaderHandle(IntPtr input)
    {
        if (input != IntPtr.Zero)
            return new ShaderHandle(input);
        else
            return null;
    }

}
