using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using devDept.Graphics;
using devDept.Eyeshot;
using System.IO;
using devDept.Eyeshot.Control;
[AttributeUsage(AttributeTargets.Method)]
internal sealed class MethodMarkerAttribute2 : Attribute
{
    public MethodMarkerAttribute2() { }
}
