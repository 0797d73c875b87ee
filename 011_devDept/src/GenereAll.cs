/*
 * Runs a single intersection toolpath command: the constructor installs one ToolpathIntersector,
 * Run gives it the setup, geometry and bounds, and Rebuild resets it, scans every incumbent point
 * and recomputes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Milling;

internal sealed class ToolpathCollection : ToolpathSequence
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Geometry3D geometry;

    public ToolpathCollection()
    {
        Commands.Clear();
        Commands.Add(new ToolpathIntersector());
    }

    /// <summary>
    /// The cast holds only while Commands contains nothing but the intersector added by the
    /// constructor.
    /// </summary>
    public void Run(Setup setup, Geometry3D geometry, BoundingBox bounds)
    {
        this.geometry = geometry;
        foreach (ToolpathCommand command in Commands)
        {
            ((ToolpathIntersector)command).Configure(setup, this.geometry, bounds);
        }
    }

    public void Rebuild(IList<IncumbentPoint> points)
    {
        Commands[0].Reset();
        foreach (IncumbentPoint point in points)
        {
            Commands[0].ScanRegion(point);
        }
        Commands[0].Recompute();
    }
}
