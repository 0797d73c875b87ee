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

[Guid("6E8C49FB-A371-4770-B440-29086022B741")]
internal sealed partial class NativeDocument2 : NativeDocumentBase
{
    public NativeDocument2(IntPtr handle) : base(handle)
    {
    }

    /// <summary>
    /// Passes a zero handle to the base, and the session then fills this instance in from the
    /// result.
    /// </summary>
    public NativeDocument2(Session session, ActionResult result) : base(IntPtr.Zero)
    {
        session.CreateResultDocument(result, this);
    }

    public static explicit operator NativeDocument2(IntPtr handle)
    {
        if (!(handle == IntPtr.Zero))
        {
            return new NativeDocument2(handle);
        }
        return null;
    }

    public ActionResult GetResult()
    {
        ActionResult result;
        GetResultCore(out result);
        return result;
    }
}
