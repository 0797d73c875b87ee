/*
 * Keeps triangles in insertion order together with a bounding box that grows with each added
 * triangle. TransformAll updates every triangle and rebuilds the box from the new coordinates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
///   Collection of triangles with their bounding box
/// </summary>
internal sealed class EntityCollection : IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public LinkedList<Triangle2> Entities = new LinkedList<Triangle2>();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BoundingBox3 Index = new BoundingBox3();

    public EntityCollection()
    {
    }

    public void Dispose()
    {
    }

    public void Add(Triangle2 triangle)
    {
        Entities.AddLast(triangle);
        Index.ExtendByTriangle(triangle);
    }

    public uint Count()
    {
        return (uint)Entities.Count;
    }

    public void TransformAll(double x, double y, double z)
    {
        // Resetting first is needed; otherwise the box would still enclose the old positions.
        Index.Reset();
        foreach (Triangle2 triangle in Entities)
        {
            triangle.SetCoordinates(x, y, z);
            Index.ExtendByTriangle(triangle);
        }
    }

    public override string ToString()
    {
        string text = string.Concat(StringResolver.Lookup(965905002), Entities.Count, StringResolver.Lookup(966134232));
        return text;
    }
}
