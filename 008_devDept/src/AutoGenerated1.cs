/*
 * Wraps native interface pointers in managed classes. Each class is built from a raw IntPtr, and
 * an explicit cast from IntPtr gives null rather than a wrapper when the pointer is zero. Getters
 * turn native calls with out parameters into return values, and setters pass values or struct
 * fields straight to native calls. ComObjectHandle can also start with a zero pointer and pass
 * itself to a Session call along with a key and an optional value.
 */
using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using devDept.Eyeshot.Control;





[Guid("a8be2ac4-199f-4946-b331-79599fb98de7")]
internal partial class NativeView : SharpDX.DXGI.SwapChain1
{
    #region Constructors and Destructors

    public NativeView(IntPtr handle) : base(handle)
    {
    }

    #endregion

    #region Explicit Operators

    /// <summary>
    /// A zero pointer maps to null instead of a wrapper around nothing, so callers must null-check
    /// the result of the cast.
    /// </summary>
    public static explicit operator NativeView(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new NativeView(handle);
        }

        return null;
    }

    #endregion

    #region Property Methods

    public int GetIndex()
    {
        int index;
        aahi(out index);
        return index;
    }

    public void SetIndex(int index)
    {
        aahh(index);
    }

    public IntPtr GetHandle()
    {
        return aahj();
    }

    public ColorValue2 GetColor()
    {
        ColorValue2 color;
        aahl(out color);
        return color;
    }

    public void SetColor(ColorValue2 color)
    {
        aahk(ref color);
    }

    public GridPosition GetBounds()
    {
        int x, y;
        // The two out integers become a GridPosition, and SetBounds passes X and Y back in the
        // same order.
        aahg(out x, out y);
        return new GridPosition(x, y);
    }

    public void SetBounds(GridPosition bounds)
    {
        aahf(bounds.X, bounds.Y);
    }

    #endregion
}














[Guid("0c733a30-2a1c-11ce-ade5-00aa0044773d")]
internal class NativeHandle : NativeObjectBase, IEventSink, IComCallback, IDisposable
{
    #region Constructors and Destructors

    public NativeHandle(IntPtr handle) : base(handle)
    {
    }

    #endregion

    #region Explicit Operators

    public static explicit operator NativeHandle(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new NativeHandle(handle);
        }

        return null;
    }

    #endregion
}


[Guid("dfdba067-0b8d-4865-875b-d7b4516cc164")]
internal partial class ComObjectHandle : ComHandleBase
{
    #region Constructors and Destructors

    public ComObjectHandle(IntPtr handle) : base(handle)
    {
    }

    /// <summary>
    /// The base starts at IntPtr.Zero. The new object is then passed to session.ajbm with the key
    /// and a null value.
    /// </summary>
    public ComObjectHandle(Session session, Key2 key) : base(IntPtr.Zero)
    {
        session.ajbm(
               key, 
               null, 
               this);
    }

    /// <summary>
    /// This works like the key-only constructor, but it forwards the supplied value instead of
    /// null.
    /// </summary>
    public ComObjectHandle(Session session, Key2 key, ValueUnion3 value) : base(IntPtr.Zero)
    {
        session.ajbm(
               key, 
               value, 
               this);
    }

    #endregion

    #region Explicit Operators

    public static explicit operator ComObjectHandle(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new ComObjectHandle(handle);
        }

        return null;
    }

    #endregion

    #region Property Methods

    public ValueUnion3 GetValue()
    {
        ValueUnion3 value;
        aalb(out value);
        return value;
    }

    #endregion
}






