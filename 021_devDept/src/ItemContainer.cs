/*
 * Holds a list of GeometryRecord items, created empty and exposed as a public field.
 */
using System.Collections.Generic;

[System.CLSCompliant(false)]  internal sealed class ItemContainer
{
    public List<GeometryRecord> items;

    public ItemContainer()
    {
        this.items = new List<GeometryRecord>();
    }
}
