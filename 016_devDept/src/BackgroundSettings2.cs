using System;
using System.Collections.Generic;
using System.Globalization;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Control.Labels;
using devDept.Geometry.ConstraintSolver;
using devDept.Graphics;

internal sealed class BackgroundSettings2
{
    public string StyleMode { get; set; }
    public string BottomColor { get; set; }
    public string TopColor { get; set; }
}
