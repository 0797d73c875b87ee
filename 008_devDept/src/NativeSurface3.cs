using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using devDept.Graphics;

[Guid("D80DD70C-8D2F-4751-94A1-03C79B3556DB")]
internal sealed class NativeSurface3 : SharpDX.ComObject
{
    public NativeSurface3(IntPtr handle) : base(handle)
    {
    }

    public static explicit operator NativeSurface3(IntPtr handle)
    {
        if (!(handle == IntPtr.Zero))
        {
            return new NativeSurface3(handle);
        }
        return null;
    }
}
