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

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
internal sealed class LabelAttribute4 : Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string label;

    public LabelAttribute4([Preserve] string label)
    {
        Label = label;
    }

    [Preserve]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Label
    {
        get
        {
            return label;
        }
        private set
        {
            label = value;
        }
    }
}
