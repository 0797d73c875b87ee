/*
 * Holds a name and two lists, NamedTransform items and MeshData3 refs; both start empty and are
 * returned by reference, so callers fill them directly.
 */
using System.Collections.Generic;

internal sealed class ShapeGroup
{
    private readonly string name;
    private readonly List<NamedTransform> items;
    private readonly List<MeshData3> refs;

    public ShapeGroup(string name)
    {
        this.name = name;
        items = new List<NamedTransform>();
        refs = new List<MeshData3>();
    }

    public string GetName()
    {
        return name;
    }

    public List<NamedTransform> GetItems()
    {
        return items;
    }

    public List<MeshData3> GetRefs()
    {
        return refs;
    }
}
