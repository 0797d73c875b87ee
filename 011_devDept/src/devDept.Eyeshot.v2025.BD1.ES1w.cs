/*
 * Pairs an index line with a read-only integer id and gives it its own serialization surrogate.
 */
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



internal sealed class IndexLineWithId : IndexLine
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly int lineId;
    /// <summary>
    /// The two indices pass unchanged to the base class; the id is kept only here.
    /// </summary>
    public IndexLineWithId(int id, int first, int second) : base(first, second)
    {
        this.lineId = id;
    }
    public int GetLineId()
    {
        return this.lineId;
    }
    /// <summary>
    /// Serialization gets a FemIndexLineExSurrogate built from this instance instead of the base
    /// conversion.
    /// </summary>
    public override IndexLineSurrogate ConvertToSurrogate()
    {
        return new FemIndexLineExSurrogate(this);
    }
}


