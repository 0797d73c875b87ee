/*
 * Sorts ColorItems into groups by the color of their source face, keeping groups in the order each
 * color is first met. groupIndex maps a color's string key to its slot in Groups. Faces without a
 * color share one key from StringResources and get a group color of null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

internal sealed class ColorGrouper
{

    private readonly Dictionary<string, int> groupIndex = new Dictionary<string, int>();
    public readonly List<ValueTuple<List<ColorItem>, Color?>> Groups = new List<ValueTuple<List<ColorItem>, Color?>>();

    public ColorGrouper()
    {
    }

    public void AddToGroup(ColorItem item)
    {
        string key = item.SourceFace.Color != null ? item.SourceFace.Color.ToString() : StringResources.GetString(923200425);
        if (!groupIndex.ContainsKey(key))
        {
            groupIndex[key] = Groups.Count;
            Color? color = item.SourceFace.Color ?? default(Color?);
            Color? groupColor = color;
            Groups.Add(new ValueTuple<List<ColorItem>, Color?>(new List<ColorItem>(), groupColor));
        }

        Groups[groupIndex[key]].Item1.Add(item);
    }

}
