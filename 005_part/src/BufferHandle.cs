/*
 * Wraps a native pointer as a HandleBase<ItemRecord> and moves Element values through it. Reads
 * allocate an array of the requested count and hand it to dvf, while every write goes through dvh
 * with a position array parallel to the elements. Converting a zero pointer gives null instead of
 * a handle.
 */
using System;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class BufferHandle : HandleBase<ItemRecord>
{
    public BufferHandle(nint handle)
      : base(handle)
    {
    }

    public Element[] ReadRange(int start, int count)
    {
      Element[] forians = new Element[count];
      dvf(start, count, forians);
      return forians;
    }

    public void WriteItem(int start, Element element)
    {
      WriteItemAt(start, element, -1);
    }

    public void WriteItemAt(int start, Element element, int position)
    {
      dvh(start, new Element[] { element }, new int[] { position });
    }

    public void WriteRange(int start, Element[] elements)
    {
      // Each element gets position -1, the same value WriteItem passes for a single element, so
      // both arrays given to dvh have equal length.
      int[] forians = new int[elements.Length];
      for (int i = 0; i < elements.Length; i++)
      {
        forians[i] = -1;
      }
      dvh(start, elements, forians);
    }

    public static explicit operator BufferHandle(IntPtr handle)
    {
      if (!(handle == System.IntPtr.Zero))
      {
        return new BufferHandle(handle);
      }
      return null;
    }
}
