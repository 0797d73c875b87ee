/*
 * Collects triangle, line and point geometry into per-group dictionaries and grows one
 * axis-aligned bounding box from every vertex added. It also keeps ordered lists of distinct
 * primary and secondary names. GetSummaryRows turns all of this into a two-column table of strings
 * on its first call and returns that cached list afterwards, so geometry or names added later do
 * not appear in it. The getters return the live dictionaries and the bounds array themselves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using devDept.Geometry;

internal sealed class ModelInfoBuilder
{
    private List<string[]> summaryRows;
    private List<string> primaryNames;
    private List<string> secondaryNames;
    /// <summary>
    /// bounds[0] holds the minimum and bounds[1] the maximum x, y and z; it stays null until the
    /// first vertex arrives, so GetBounds returns null for an empty builder.
    /// </summary>
    private double[][] bounds;
    private float unitScale;
    private string fileTitle;
    private Dictionary<string, List<object[]>> triangleGroups;
    private Dictionary<string, List<object[]>> lineGroups;
    private Dictionary<string, List<object[]>> pointGroups;

    public ModelInfoBuilder()
    {
        triangleGroups = new Dictionary<string, List<object[]>>();
        lineGroups = new Dictionary<string, List<object[]>>();
        pointGroups = new Dictionary<string, List<object[]>>();
        primaryNames = new List<string>();
        secondaryNames = new List<string>();
    }

    public void SetUnitScale(string value)
    {
        unitScale = Utility.FloatParse(value);
    }

    public float GetUnitScale()
    {
        return unitScale;
    }

    public void SetFileTitle(string title)
    {
        fileTitle = title.Trim();
    }

    public List<string[]> GetSummaryRows()
    {
        if (summaryRows == null)
        {
            // Counts come from the stored items: each triangle item adds its index count divided
            // by three (12 indices give 4 triangles), each line item counts as one whatever it
            // holds, and each point item adds its coordinate count divided by three.
            int triangleCount = 0;
            int lineCount = 0;
            int pointCount = 0;

            foreach (string key in triangleGroups.Keys)
            {
                foreach (object[] item in triangleGroups[key])
                {
                    int[] indices = (int[])item[1];
                    triangleCount += indices.Length / 3;
                }
            }

            foreach (string key in lineGroups.Keys)
            {
                List<object[]> items = lineGroups[key];
                lineCount += items.Count;
            }

            foreach (string key in pointGroups.Keys)
            {
                foreach (object[] item in pointGroups[key])
                {
                    IList<double> coordinates = (IList<double>)item[0];
                    pointCount += coordinates.Count / 3;
                }
            }

            NumberFormatInfo format = CultureInfo.InvariantCulture.NumberFormat;

            // Rows come in this order: a fixed pair, unit scale, title, a blank separator, the
            // triangle, line and point counts, the primary name count followed by one row per name
            // with an empty first cell, then the same for secondary names. The title cell is null
            // if SetFileTitle was never called.
            summaryRows = new List<string[]>();
            summaryRows.Add(new string[] { StringResolver.Lookup(966218306), StringResolver.Lookup(966218324) });
            summaryRows.Add(new string[] { StringResolver.Lookup(966152007), Convert.ToString(unitScale, format) });
            summaryRows.Add(new string[] { StringResolver.Lookup(966218291), fileTitle });
            summaryRows.Add(new string[] { string.Empty, string.Empty });
            summaryRows.Add(new string[] { StringResolver.Lookup(966218241), Convert.ToString(triangleCount, format) });
            summaryRows.Add(new string[] { StringResolver.Lookup(966218263), Convert.ToString(lineCount, format) });
            summaryRows.Add(new string[] { StringResolver.Lookup(966225393), Convert.ToString(pointCount, format) });
            summaryRows.Add(new string[] { StringResolver.Lookup(966225368), Convert.ToString(primaryNames.Count, format) });

            foreach (string name in primaryNames)
            {
                summaryRows.Add(new string[] { string.Empty, name });
            }

            summaryRows.Add(new string[] { StringResolver.Lookup(966225340), Convert.ToString(secondaryNames.Count, format) });

            foreach (string name in secondaryNames)
            {
                summaryRows.Add(new string[] { string.Empty, name });
            }
        }

        return summaryRows;
    }

    public Dictionary<string, bool> GetAllGroupNames()
    {
        // Keys from all three kinds are merged, so a group used by several kinds appears once; the
        // values carry nothing beyond presence.
        Dictionary<string, bool> names = new Dictionary<string, bool>();

        foreach (string key in triangleGroups.Keys)
            names[key] = true;

        foreach (string key in lineGroups.Keys)
            names[key] = true;

        foreach (string key in pointGroups.Keys)
            names[key] = true;

        return names;
    }

    public double[][] GetBounds()
    {
        return bounds;
    }

    public Dictionary<string, List<object[]>> GetTriangleGroups()
    {
        return triangleGroups;
    }

    public Dictionary<string, List<object[]>> GetLineGroups()
    {
        return lineGroups;
    }

    public Dictionary<string, List<object[]>> GetPointGroups()
    {
        return pointGroups;
    }

    /// <summary>
    /// vertices is a flat x, y, z array whose length must be a multiple of three, or the bounds
    /// loop reads past its end. The item order vertices, indices, normals, colors matters because
    /// GetSummaryRows reads item[1] as the int index array.
    /// </summary>
    public void AddTriangles(double[] vertices, int[] indices, double[] normals, double[] colors, string group)
    {
        for (int i = 0; i < vertices.Length; i += 3)
        {
            ExtendBounds(vertices[i], vertices[i + 1], vertices[i + 2]);
        }

        if (!triangleGroups.ContainsKey(group))
            triangleGroups[group] = new List<object[]>();

        triangleGroups[group].Add(new object[] { vertices, indices, normals, colors });
    }

    public void AddLines(IList<double[]> points, IList<double[]> attributes, string group)
    {
        foreach (double[] point in points)
        {
            ExtendBounds(point[0], point[1], point[2]);
        }

        if (!lineGroups.ContainsKey(group))
            lineGroups[group] = new List<object[]>();

        // Each call stores one item, and GetSummaryRows counts it as a single line entry.
        lineGroups[group].Add(new object[] { points, attributes });
    }

    public void AddPoints(IList<double> coordinates, IList<float> colors, string group)
    {
        for (int i = 0; i < coordinates.Count; i += 3)
        {
            ExtendBounds(coordinates[i], coordinates[i + 1], coordinates[i + 2]);
        }

        if (!pointGroups.ContainsKey(group))
            pointGroups[group] = new List<object[]>();

        // GetSummaryRows reads item[0] back as the coordinate list, so this order must stay.
        pointGroups[group].Add(new object[] { coordinates, colors });
    }

    public void RegisterName(string name, bool isPrimary)
    {
        // Linear Contains checks keep each name once, in the order first registered; a repeat is
        // ignored.
        if (isPrimary)
        {
            if (!primaryNames.Contains(name))
                primaryNames.Add(name);
        }
        else if (!secondaryNames.Contains(name))
        {
            secondaryNames.Add(name);
        }
    }

    private void ExtendBounds(double x, double y, double z)
    {
        if (bounds == null)
        {
            bounds = new double[][] { new double[] { x, y, z }, new double[] { x, y, z } };
            return;
        }

        // else-if is enough because the minimum never exceeds the maximum, so a value below one
        // cannot also be above the other. Example: after (1,5,0) both corners are (1,5,0); adding
        // (3,2,0) raises max x to 3 and lowers min y to 2.
        if (x < bounds[0][0])
            bounds[0][0] = x;
        else if (x > bounds[1][0])
            bounds[1][0] = x;

        if (y < bounds[0][1])
            bounds[0][1] = y;
        else if (y > bounds[1][1])
            bounds[1][1] = y;

        if (z < bounds[0][2])
            bounds[0][2] = z;
        else if (z > bounds[1][2])
            bounds[1][2] = z;
    }

    public bool ContainsGroup(string group)
    {
        return triangleGroups.ContainsKey(group) || lineGroups.ContainsKey(group) || pointGroups.ContainsKey(group);
    }
}
