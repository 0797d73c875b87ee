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

internal sealed class CellContext : ShapeSelector
{
    internal CellContext(CommandNode commandNode, Dictionary<int, Element2> elements, ref int id, bool selectVertexes) : base(commandNode, elements, ref id, selectVertexes)
    {
    }
}
