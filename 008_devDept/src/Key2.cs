/*
 * Wraps a native handle pointer in a Key2 object and forwards item and count reads and writes to
 * helper calls. It also provides static helpers for row-major index arithmetic and a right-shift
 * size clamp.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using devDept.Eyeshot;

[Guid("dc8e63f3-d12b-4952-b47b-5e45026a862d")]
internal partial class Key2 : DocumentHandle2
{
    public Key2(System.IntPtr a)
        : base(a)
    {
    }

    public static explicit operator Key2(System.IntPtr a)
    {
        // A zero pointer converts to null rather than to a wrapper around it.
        if (!(a == System.IntPtr.Zero))
        {
            return new Key2(a);
        }

        return null;
    }

    public ResourceDimension ReadItem()
    {
        nyh(out var config);
        return config;
    }

    public int ReadCount()
    {
        return nyj();
    }

    public void SetCount(int x)
    {
        nyi(x);
    }

    public static int ComputeIndex(int column, int row, int columnCount)
    {
        // Row-major layout: column 2, row 3, columnCount 4 gives 4*3+2 = 14.
        return columnCount * row + column;
    }

    public static int ShiftClamp(int index, int count)
    {
        // Shifts count right by index and never returns below 1: count 8, index 2 gives 2; count
        // 1, index 3 gives 0, which is clamped to 1.
        count >>= index;
        if (count <= 0)
        {
            return 1;
        }

        return count;
    }

    public virtual int ComputeIndex(int column, int row, out int index)
    {
        throw new System.NotImplementedException(ResourceStrings.GetString(984718201));
    }
}
