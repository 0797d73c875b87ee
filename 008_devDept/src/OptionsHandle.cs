using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using devDept.Eyeshot.Control;

[Guid("6fbd02fb-209f-46c4-b059-2ed15586a6ac")]
internal sealed partial class OptionsHandle : NativeBuffer3
{
    #region Constructors and Destructors

    public OptionsHandle(ContextHandle context, PipelineState state) : base(IntPtr.Zero)
    {
        context.xtv(
              ref state, 
              this);
    }

    public OptionsHandle(IntPtr handle) : base(handle)
    {
    }

    #endregion

    #region Explicit Operators

    public static explicit operator OptionsHandle(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new OptionsHandle(handle);
        }

        return null;
    }

    #endregion

    #region Property Methods

    public PipelineState GetOptions()
    {
        PipelineState state;
        aald(out state);
        return state;
    }

    #endregion
}
