/*
 * Builds named groups of QuadValue elements from a table of cached nodes and writes a text summary
 * for each group. BuildGroups takes every Camera2 whose svm list is non-empty, wraps each
 * CoordinateSet entry in a QuadValue and names the group after the Prefix. WriteSummary turns each
 * element into an int through CoordinateSet.prc and writes one labelled block.
 */
using System;
using System.Collections.Generic;
using System.Collections;

internal sealed class PageElementGroup
{
    String name;
    List<QuadValue> elements;
    internal PageElementGroup()
    {
        elements = new List<QuadValue>();
    }
    private string GetName()
    {
        return name;
    }
    private void SetName(string a)
    {
        name = a;
    }

    /// <summary>
    /// Hands back the group's own list instance, not a copy, so changes made through the ref
    /// parameter affect this group.
    /// </summary>
    public void CopyElements(ref List<QuadValue> a)
    {
        a = this.elements;
    }
    internal static void BuildGroups(Hashtable a, ref List<PageElementGroup> b)
    {
        PageElementGroup e;
        CachedNode f;
        List<CachedNode> g;
        // Keys are enumerated as int, so a key of any other type throws InvalidCastException.
        foreach (int key in a.Keys)
        {
            f = a[key] as CachedNode;

            if (f is Camera2)
            {
                Camera2 layer = f as Camera2;
                if (layer != null)
                {
                    g = layer.svm;
                    // A Camera2 with entries but no CoordinateSet among them still yields an
                    // empty, named group.
                    if (g.Count > 0)
                    {
                        e = new PageElementGroup();
                        foreach (var entity in g)
                            if (entity is CoordinateSet)
                            {
                                QuadValue m = new QuadValue((CoordinateSet)entity);
                                e.AddElement(m);
                            }
                        e.SetName(layer.Prefix);
                        b.Add(e);
                    }
                }
            }
        }
    }
    private void AddElement(QuadValue a)
    {
        this.elements.Add(a);
    }
    internal int WriteSummary()
    {
        int a = 0;
        if (this.elements != null && this.elements.Count > 0)
        {
            List<int> c = new List<int>();
            int d;
            foreach (QuadValue i in this.elements)
            {
                d = CoordinateSet.prc(i.GetValues());
                c.Add(d);
            }

            String e = "";
            ArgumentText.AppendPrefixedInts(c, ref e);

            String summary = "";

            a = GeometryExporter.WriteLabel("BodyIndexLayer", ref summary);

            String f = "\tBody=0x" + Convert.ToString(a);
            // {0} is the element count and {1} the length of the serialized data.
            String g = String.Format("\n\telementIndex_count=0x{0}\n\tlength=0x{1}\n\tserialized-data=0x0c;{2}", Convert.ToString(this.elements.Count), Convert.ToString(e.Length), e);

            summary += f + g;
            GeometryExporter.GetWriter().WriteLine(summary);
        }

        // Returns the result of WriteLabel, or 0 when there are no elements and nothing is
        // written.
        return a;
    }
}
