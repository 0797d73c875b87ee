using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;

internal delegate void DrawSceneHandler(devDept.Eyeshot.Environment.DrawSceneParams parameters);
