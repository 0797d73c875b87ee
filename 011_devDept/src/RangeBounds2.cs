using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using devDept.Geometry;

internal sealed class RangeBounds2
{
    public uint LowerIndex;

    public uint UpperIndex;

    public uint LowerStep;

    public uint UpperStep;

    public ShaderBundle Kind;

    public RangeBounds2()
    {
    }
}
