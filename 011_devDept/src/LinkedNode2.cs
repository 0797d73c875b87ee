using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using devDept;
using devDept.Diagnostic;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Serialization;
using LicenseManager = devDept.LicenseManager;
internal sealed class LinkedNode2
{
    internal long Value;

    internal SolverNode First;

    internal SolverNode Second;

    internal LinkedNode2 Next;
}
