using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Xml;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class EntityColorComparer : DepthComparerBase
{
    public EntityColorComparer(Point3D a, LayerKeyedCollection b, MaterialKeyedCollection c)
        : base(a, b, c)
    {

    }

    public override int Compare(Entity a, Entity b)
    {
        Color c = devDept.Eyeshot.Environment.ResolveEntityDiffuseColor(a, null, this.layers, this.materials);
        Color d = devDept.Eyeshot.Environment.ResolveEntityDiffuseColor(b, null, this.layers, this.materials);

        return CompareByTransparencyAndDistance(a, b, c, d);
    }
}
