/*
 * Collects geometry batches under string keys in three dictionaries: one for triangle meshes, one
 * for polygons and one for point clouds. Every Add call also widens one shared axis-aligned
 * bounding box. Labels go into two de-duplicated lists chosen by a flag. GetSummary turns the
 * counts, tolerance, name and labels into two-column text rows and caches them, so anything added
 * after its first call is not reflected. The getters return the live dictionaries and bounds array
 * held in the fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Collects triangle, polygon and point sets grouped by key, tracks their bounds and builds a summary.
/// </summary>
internal sealed class GeometryCollector
{
    private List<string[]> summary;
    private List<string> primaryLabels;
    private List<string> secondaryLabels;
    /// <summary>
    /// Null until the first coordinate arrives; after that, index 0 holds the minimum corner and
    /// index 1 the maximum corner, each as x, y, z.
    /// </summary>
    private double[][] bounds;
    private float tolerance;
    private string name;
    /// <summary>
    /// Each key maps to a list of batches: a triangle batch is { vertices, indices, normals,
    /// textureCoords }, a polygon batch is { vertices, data } and a point batch is { coordinates,
    /// data }.
    /// </summary>
    private Dictionary<string, List<object[]>> triangleSets;
    private Dictionary<string, List<object[]>> polygonSets;
    private Dictionary<string, List<object[]>> pointSets;

    public GeometryCollector()
    {
        triangleSets = new Dictionary<string, List<object[]>>();
        polygonSets = new Dictionary<string, List<object[]>>();
        pointSets = new Dictionary<string, List<object[]>>();
        primaryLabels = new List<string>();
        secondaryLabels = new List<string>();
    }

    /// <summary>
    /// Parsed with the library's FloatParse; the value is used only by the summary row and
    /// GetTolerance.
    /// </summary>
    public void SetToleranceText(string text)
    {
        tolerance = devDept.Geometry.Utility.FloatParse(text);
    }

    public float GetTolerance()
    {
        return tolerance;
    }

    public void SetName(string value)
    {
        name = value.Trim();
    }

    /// <summary>
    /// Builds (once) the summary rows describing the collected geometry.
    /// </summary>
    public List<string[]> GetSummary()
    {
        // Computed on the first call only; later calls return the cached list unchanged.
        if (summary == null)
        {
            int triangleCount = 0;
            int polygonCount = 0;
            int pointCount = 0;

            foreach (string key in triangleSets.Keys)
            {
                foreach (object[] entry in triangleSets[key])
                {
                    int[] indices = (int[])entry[1];
                    // Triangles are counted as index triples, so 12 indices add 4, and integer
                    // division drops any leftover indices.
                    triangleCount += indices.Length / 3;
                }
            }

            foreach (string key in polygonSets.Keys)
            {
                List<object[]> entries = polygonSets[key];
                polygonCount += entries.Count;
            }

            foreach (string key in pointSets.Keys)
            {
                foreach (object[] entry in pointSets[key])
                {
                    IList<double> coordinates = (IList<double>)entry[0];
                    // Points are counted as xyz triples in the flat coordinate list; for example,
                    // 9 values give 3 points.
                    pointCount += coordinates.Count / 3;
                }
            }

            IFormatProvider format = CultureInfo.InvariantCulture.NumberFormat;

            // Rows are label/value pairs: header, tolerance and name, an empty separator row, the
            // three counts, then each label list preceded by its size, with one row per label and
            // an empty first cell.
            summary = new List<string[]>();
            summary.Add(new string[] { StringResources.GetString(923154135), StringResources.GetString(923154117) });
            summary.Add(new string[] { StringResources.GetString(923154086), Convert.ToString(tolerance, format) });
            summary.Add(new string[] { StringResources.GetString(923154072), name });
            summary.Add(new string[] { string.Empty, string.Empty });
            summary.Add(new string[] { StringResources.GetString(923154058), Convert.ToString(triangleCount, format) });
            summary.Add(new string[] { StringResources.GetString(923154036), Convert.ToString(polygonCount, format) });
            summary.Add(new string[] { StringResources.GetString(923154010), Convert.ToString(pointCount, format) });
            summary.Add(new string[] { StringResources.GetString(923153987), Convert.ToString(primaryLabels.Count, format) });
            foreach (string label in primaryLabels)
            {
                summary.Add(new string[] { string.Empty, label });
            }
            summary.Add(new string[] { StringResources.GetString(923153951), Convert.ToString(secondaryLabels.Count, format) });
            foreach (string label in secondaryLabels)
            {
                summary.Add(new string[] { string.Empty, label });
            }
        }
        return summary;
    }

    /// <summary>
    /// Union of the keys across the three dictionaries; a key found in several dictionaries appears
    /// once, mapped to true.
    /// </summary>
    public Dictionary<string, bool> GetEntityKeys()
    {
        Dictionary<string, bool> keys = new Dictionary<string, bool>();
        foreach (string key in triangleSets.Keys)
            keys[key] = true;
        foreach (string key in polygonSets.Keys)
            keys[key] = true;
        foreach (string key in pointSets.Keys)
            keys[key] = true;
        return keys;
    }

    public double[][] GetBounds()
    {
        return bounds;
    }

    public Dictionary<string, List<object[]>> GetTriangleSets()
    {
        return triangleSets;
    }

    public Dictionary<string, List<object[]>> GetPolygonSets()
    {
        return polygonSets;
    }

    public Dictionary<string, List<object[]>> GetPointSets()
    {
        return pointSets;
    }

    /// <summary>
    /// vertices is a flat x, y, z array whose length must be a multiple of 3, or the last triple
    /// reads past its end. The arrays are stored as passed in.
    /// </summary>
    public void AddTriangles(double[] vertices, int[] indices, double[] normals, double[] textureCoords, string key)
    {
        for (int i = 0; i < vertices.Length; i += 3)
        {
            UpdateBounds(vertices[i], vertices[i + 1], vertices[i + 2]);
        }
        if (!triangleSets.ContainsKey(key))
        {
            triangleSets[key] = new List<object[]>();
        }
        triangleSets[key].Add(new object[] { vertices, indices, normals, textureCoords });
    }

    /// <summary>
    /// Every vertex array needs at least three entries; only its first three are used for the
    /// bounds.
    /// </summary>
    public void AddPolygons(IList<double[]> vertices, IList<double[]> data, string key)
    {
        foreach (double[] vertex in vertices)
        {
            UpdateBounds(vertex[0], vertex[1], vertex[2]);
        }
        if (!polygonSets.ContainsKey(key))
        {
            polygonSets[key] = new List<object[]>();
        }
        polygonSets[key].Add(new object[] { vertices, data });
    }

    public void AddPoints(IList<double> coordinates, IList<float> data, string key)
    {
        for (int i = 0; i < coordinates.Count; i += 3)
        {
            UpdateBounds(coordinates[i], coordinates[i + 1], coordinates[i + 2]);
        }
        if (!pointSets.ContainsKey(key))
        {
            pointSets[key] = new List<object[]>();
        }
        pointSets[key].Add(new object[] { coordinates, data });
    }

    /// <summary>
    /// A label already in the chosen list is ignored, so each list keeps first-insertion order with
    /// no duplicates.
    /// </summary>
    public void AddLabel(string label, bool primary)
    {
        if (primary)
        {
            if (!primaryLabels.Contains(label))
            {
                primaryLabels.Add(label);
                return;
            }
        }
        else if (!secondaryLabels.Contains(label))
        {
            secondaryLabels.Add(label);
        }
    }

    /// <summary>
    /// The first point creates two separate arrays, so the min and max corners can change
    /// independently. After that, each axis can move only one side per call, which is enough
    /// because min never exceeds max; for example, bounds x in [0, 5] with x = 7 sets max x to 7.
    /// </summary>
    private void UpdateBounds(double x, double y, double z)
    {
        if (bounds == null)
        {
            bounds = new double[][] { new double[] { x, y, z }, new double[] { x, y, z } };
            return;
        }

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

    /// <summary>
    /// True when the key has a batch of any of the three kinds.
    /// </summary>
    public bool HasEntries(string key)
    {
        return triangleSets.ContainsKey(key) || polygonSets.ContainsKey(key) || pointSets.ContainsKey(key);
    }
}
