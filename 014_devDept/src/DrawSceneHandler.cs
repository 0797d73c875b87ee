using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

internal delegate void DrawSceneHandler(devDept.Eyeshot.Environment.DrawSceneParams data);
