using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

internal class StepTessellation : Element2
{
    private MeshEntity[] controlPoints;

    internal StepTessellation(int id, string type, string text, Dictionary<int, Element2> elements, ref int index, bool resolve)
        : base(id, type, text, elements, ref index, resolve)
    {
        Reset(elements, resolve);
    }

    public MeshEntity[] GetControlPoints()
    {
        return controlPoints;
    }

    public void SetControlPoints(MeshEntity[] points)
    {
        controlPoints = points;
    }

    internal override void Reset(Dictionary<int, Element2> elements, bool resolve)
    {
        // Visited makes resolution run once, which matters because reading the group advances
        // Text.
        if (!Visited)
        {
            SetControlPoints(ParseControlPoints(elements));
            Visited = true;
            Kind = ParseState2.Resolved;
        }
    }

    public MeshEntity[] ParseControlPoints(Dictionary<int, Element2> elements)
    {
        string[] parts = PointListLoader.ReadGroup(ref Text).Split(',');
        MeshEntity[] points = new MeshEntity[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            string key = parts[i];
            // Entries look like "#12"; int.Parse throws FormatException on anything else, and the
            // cast throws if the found element is not a MeshEntity.
            points[i] = (MeshEntity)Element2.Find(int.Parse(key.Trim('#'), CultureInfo.InvariantCulture), elements);
        }

        return points;
    }
}
