/*
 * Wraps raw native pointers in typed NativeHandle subclasses, one per element type, each with an
 * explicit IntPtr conversion so a zero pointer becomes null instead of a handle object.
 * ComHandleAsk adds helpers that build parallel arrays and pass them to rkb and rkd.
 */
using System;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class ComHandleDn : NativeHandle<qj>
{
    public ComHandleDn(IntPtr handle) : base(handle)
    {
    }

    /// <summary>
    /// A zero pointer yields null rather than a wrapper, so callers must null-check the result of
    /// the cast; the constructor itself accepts any value, including zero.
    /// </summary>
    public static explicit operator ComHandleDn(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new ComHandleDn(handle);
        }
        return null;
    }
}

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class ComHandleNu : NativeHandle<fo>
{
    public ComHandleNu(IntPtr handle) : base(handle)
    {
    }

    public static explicit operator ComHandleNu(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new ComHandleNu(handle);
        }
        return null;
    }
}

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class ComHandleAft : NativeHandle<yr>
{
    public ComHandleAft(IntPtr handle) : base(handle)
    {
    }

    public static explicit operator ComHandleAft(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new ComHandleAft(handle);
        }
        return null;
    }
}

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class ComHandleAif : NativeHandle<be>
{
    public ComHandleAif(IntPtr handle) : base(handle)
    {
    }

    public static explicit operator ComHandleAif(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new ComHandleAif(handle);
        }
        return null;
    }
}

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class ComHandleAly : NativeHandle<ael>
{
    public ComHandleAly(IntPtr handle) : base(handle)
    {
    }

    public static explicit operator ComHandleAly(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new ComHandleAly(handle);
        }
        return null;
    }
}

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed partial class ComHandleAsk : NativeHandle<tp>
{
    public ComHandleAsk(IntPtr handle) : base(handle)
    {
    }

    /// <summary>
    /// The caller's array is allocated here and handed to rkb, so the returned instance is whatever
    /// rkb wrote into it. A negative count throws OverflowException before rkb runs.
    /// </summary>
    public yx[] CreateArray(int start, int count)
    {
        yx[] result = new yx[count];
        rkb(start, count, result);
        return result;
    }

    /// <summary>
    /// Delegates with -1 as the flag, the same default AssignAll uses for every element.
    /// </summary>
    public void Assign(int index, yx value)
    {
        AssignAt(index, value, -1);
    }

    public void AssignAt(int index, yx value, int flag)
    {
        // Wraps the single value and flag in one-element arrays so that one call shape, rkd,
        // serves both single and bulk assignment.
        rkd(index, new yx[] { value }, new int[] { flag });
    }

    /// <summary>
    /// Builds a flags array parallel to values, all -1. A null values throws on Length. An empty
    /// array still calls rkd with two empty arrays.
    /// </summary>
    public void AssignAll(int index, yx[] values)
    {
        int[] flags = new int[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            flags[i] = -1;
        }
        rkd(index, values, flags);
    }

    public static explicit operator ComHandleAsk(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new ComHandleAsk(handle);
        }
        return null;
    }
}
