using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using devDept.Geometry;

/// <summary>
/// Sequential layout makes field order the marshaled order. Fields must not be reordered, inserted
/// or removed.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal sealed class ParamInfo
{
    public uint Version;
    public string Title;
    public uint Flags;
    public uint Count;
    public SignatureBlock[] Vertices;
    public uint Reserved;
    public Frame2 Origin;
    public uint Stride;
    public uint Layers;
    public uint Groups;
    public uint Tags;
    public EntityRecord4[] Faces;
    public uint Edges;
    public uint Loops;
    public uint Shells;
    public double Tolerance;
    public double Scale;
    public Frame2 Pivot;
    public uint Markers;
    public SegmentRecord2[] Segments;
    public NativeHeader Transform;
    public ModuleRecord Bounds;
}
