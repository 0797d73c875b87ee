/*
 * Loads a plane graph from whitespace-separated text files that share a base path and differ only
 * by extension. LoadGraph prefers a .vbc network file and falls back to a .vrt vertex file; .trg
 * triangles and .lsa values are read from further sibling files. The field indexBase is set from
 * the first vertex line of each load and then subtracted from every index read afterwards.
 * ReadTriangles uses whatever value the last graph load left, so triangles must be read after
 * their graph. Malformed structure throws, while out-of-range edge indices are reported through
 * MessageQueue and skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

internal sealed class NetworkFileLoader {
    /// <summary>
    /// Index written on the first vertex line, e.g. 1 for files that number vertices from one;
    /// reset to 0 at the start of each graph or connection load.
    /// </summary>
    private int indexBase = 0;
    public NetworkFileLoader() {
    }
    private static NumberFormatInfo numberFormat = NumberFormatInfo.InvariantInfo;

    /// <summary>
    /// Returns the next line that is neither blank nor starting with '#', split on spaces and tabs
    /// with empty pieces dropped; returns false with null fields once the stream ends first.
    /// </summary>
    private bool TryReadFields(StreamReader reader, out string[] fields) {
        fields = null;

        if (reader.EndOfStream)
            return false;

        string s = reader.ReadLine().Trim();
        while (string.IsNullOrWhiteSpace(s) || s.StartsWith("#"))
        {
            if (reader.EndOfStream)
                return false;

            s = reader.ReadLine().Trim();
        }

        fields = s.Split(new char[]{' ', '\t'}, StringSplitOptions.RemoveEmptyEntries);
        return true;
    }

    /// <summary>
    /// Field 0 is the vertex number, and fields 1 and 2 are x and y in invariant culture. With
    /// groupOffset 1 and groupFlag 1, the line "1 0.5 0.7 9 4" gets group int.Parse(fields[4]) = 4;
    /// a short line leaves the group unset.
    /// </summary>
    private void AddVertex(List<TaggedPlanePoint> vertices, int index, string[] fields, int groupOffset, int groupFlag) {
        double f = double.Parse(fields[1], numberFormat);
        double g = double.Parse(fields[2], numberFormat);
        TaggedPlanePoint h = new TaggedPlanePoint(f, g);

        if (groupFlag > 0 && fields.Length > 3 + groupOffset)
            h.SetGroup(int.Parse(fields[3 + groupOffset]));

        vertices.Add(h);
    }

    public void LoadGraph(string path, out Graph graph) {
        graph = null;
        // A .vbc file beside the path takes priority; only when it is absent is the .vrt file
        // read.
        string s = Path.ChangeExtension(path, ".vbc");
        if (File.Exists(s))
        {
            graph = ReadNetwork(s);
            return;
        }

        s = Path.ChangeExtension(path, ".vrt");
        graph = ReadGraph(s);
    }

    public void LoadGraphWithFaces(string path, out Graph graph, out List<IIndexedValues> faces) {
        faces = null;
        LoadGraph(path, out graph);
        // Faces are read only after the graph, so the indexBase found while loading it is
        // subtracted from the triangle indices.
        string s = Path.ChangeExtension(path, ".trg");
        if (File.Exists(s) && graph != null)
            faces = ReadTriangles(s);
    }

    /// <summary>
    /// Returns the same Graph as the out overload, typed as IDocumentModel, or null if none was
    /// loaded.
    /// </summary>
    public IDocumentModel LoadGraph(string path) {
        Graph dtm = null;
        LoadGraph(path, out dtm);
        return dtm;
    }

    public Graph ReadGraph(string path) {
        return ReadGraph(path, readTriangles: false);
    }

    public Graph ReadGraph(string path, bool readTriangles) {
        indexBase = 0;
        StreamReader streamReader = new StreamReader(path);
        try
        {
            string[] s;
            if (!TryReadFields(streamReader, out s))
                throw new Exception("Invalid VRT file, empty header");

            // Header layout: vertex count, dimension (must be 2), group column offset, group flag;
            // only the count is required.
            int v = int.Parse(s[0]);
            if (v < 3)
                throw new Exception("Invalid VRT file, the vertex number has to be >= 3");

            int w = 0;
            if (s.Length > 1 && int.Parse(s[1]) != 2)
                throw new Exception("Only 2D vertexes supported in VRT file");

            int x = 0;
            if (s.Length > 2)
                w = int.Parse(s[2]);

            if (s.Length > 3)
                x = int.Parse(s[3]);

            Graph dtm = new Graph(v);
            if (v > 0)
            {
                for (int i = 0; i < v; i++)
                {
                    if (!TryReadFields(streamReader, out s))
                        throw new Exception("Invalid VRT file");

                    if (s.Length < 3)
                        throw new Exception("Invalid vertex");

                    // The number on the first vertex line becomes the base for all later indices,
                    // e.g. first line "1 ..." makes a file index 3 map to list position 2.
                    if (i == 0)
                        indexBase = int.Parse(s[0], numberFormat);

                    AddVertex(dtm.GetElements(), i, s, w, x);
                }
            }

            if (readTriangles)
            {
                string s2 = Path.ChangeExtension(path, ".trg");
                if (File.Exists(s2))
                    ReadTriangles(s2, readSlopeAspects: true);
            }

            return dtm;
        }
        finally
        {
            ((IDisposable)streamReader).Dispose();
        }
    }

    public Graph ReadNetwork(string path) {
        return ReadNetwork(path, readTriangles: false, readSlopeAspects: false);
    }

    public Graph ReadNetwork(string path, bool readTriangles) {
        return ReadNetwork(path, readTriangles, readSlopeAspects: false);
    }

    /// <summary>
    /// Sections are read in order: a header with a vertex count, then that many vertices, a
    /// mandatory edge count with edges, a mandatory breakline count with points, and an optional
    /// point section. A vertex count of zero or less means the vertices come from the sibling .vrt
    /// file instead.
    /// </summary>
    public Graph ReadNetwork(string path, bool readTriangles, bool readSlopeAspects) {
        indexBase = 0;
        StreamReader sr = new StreamReader(path);
        string[] s;
        Graph dtm;
        int v = 0;
        int i;
        List<TaggedPlanePoint> vertexes;
        int k;
        int l;
        int m;
        int n;

        int w = 0;
        int x = 0;

        try
        {
            if (!TryReadFields(sr, out s))
                throw new Exception("Invalid VRT file, empty header");

            v = int.Parse(s[0]);
            if (s.Length > 1 && int.Parse(s[1]) != 2)
                throw new Exception("Only 2D vertexes supported in VRT file");

            if (s.Length > 2)
                w = int.Parse(s[2]);

            if (s.Length > 3)
                x = int.Parse(s[3]);

            if (v > 0)
            {
                dtm = new Graph(v);
                for (i = 0; i < v; i++)
                {
                    if (!TryReadFields(sr, out s))
                        throw new Exception("Invalid VRT file");

                    if (s.Length < 3)
                        throw new Exception("Invalid vertex");

                    if (i == 0)
                        indexBase = int.Parse(s[0], numberFormat);

                    AddVertex(dtm.GetElements(), i, s, w, x);
                }
            }
            else
            {
                // ReadGraph resets and sets indexBase itself, so edge indices are then taken
                // relative to the first vertex of the .vrt file.
                dtm = ReadGraph(Path.ChangeExtension(path, ".vrt"));
                v = dtm.GetElements().Count;
            }

            vertexes = dtm.GetElements();
            if (vertexes.Count == 0)
                throw new Exception("Invalid VBC file, no vertexes");

            if (!TryReadFields(sr, out s))
                throw new Exception("Invalid VBC file, Invalid TIN number");

            // The edge header reuses w as a flag for a third value per edge; x is reset to 0 for
            // each edge, so edges without it get 0.
            int y = int.Parse(s[0]);
            w = 0;
            if (s.Length > 1)
                w = int.Parse(s[1]);

            for (k = 0; k < y; k++)
            {
                if (!TryReadFields(sr, out s))
                    throw new Exception("Invalid VBC file, Invalid TIN number");

                if (s.Length < 3)
                    throw new Exception("Invalid vertex");

                // Indices are shifted by indexBase and checked against v; e.g. with indexBase 1
                // and v 4, "0 5 2" gives l = 4, which is out of range, so the edge is reported and
                // skipped.
                l = int.Parse(s[1]) - indexBase;
                m = int.Parse(s[2]) - indexBase;
                x = 0;
                if (w > 0 && s.Length > 3)
                    x = int.Parse(s[3]);

                if (l < 0 || l >= v)
                {
                    if (MessageQueue.IsEnabled())
                    {
                        MessageQueue.GetInstance().MoveEntry("Invalid index 1 TIN entry", "ErrorParsingVbc");
                    }

                    continue;
                }

                if (m < 0 || m >= v)
                {
                    if (MessageQueue.IsEnabled())
                    {
                        MessageQueue.GetInstance().MoveEntry("Invalid index 2 TIN entry", "ErrorParsingVbc");
                    }

                    continue;
                }

                // Edges refer to the vertex objects already in the graph, not to copies of their
                // coordinates.
                dtm.Add((IElementSource)new PairNode(vertexes[l], vertexes[m], x), false);
            }

            if (!TryReadFields(sr, out s))
                throw new Exception("Invalid VBC file, missing breakline number");

            int num2 = int.Parse(s[0]);
            if (num2 > 0)
            {
                for (n = 0; n < num2; n++)
                {
                    if (!TryReadFields(sr, out s))
                        throw new Exception("Invalid VBC file, missing breakline number");

                    if (s.Length < 3)
                        throw new Exception("Invalid breakline entry");

                    // Only fields 1 and 2 are used as x and y; field 0 is ignored.
                    dtm.GetPoints().Add(new PlanePoint(double.Parse(s[1], numberFormat), double.Parse(s[2], numberFormat)));
                }
            }

            // This last section is optional: reaching the end of the stream here ends loading
            // without error.
            if (TryReadFields(sr, out s))
            {
                int num3 = int.Parse(s[0]);
                if (num3 > 0)
                {
                    for (i = 0; i < num3; i++)
                    {
                        if (!TryReadFields(sr, out s))
                            throw new Exception("Invalid point entry");

                        if (s.Length < 4)
                            throw new Exception("Invalid point entry");

                        // A non-integer fourth field falls back to the loop index as the point's
                        // id, and a missing or unparsable fifth field leaves the weight at 0.
                        if (!int.TryParse(s[3], out var result))
                            result = i;

                        double num4 = 0.0;
                        if (s.Length > 4)
                            double.TryParse(s[4], NumberStyles.Number, numberFormat, out num4);

                        dtm.GetSections().Add(new WeightedPoint(double.Parse(s[1], numberFormat), double.Parse(s[2], numberFormat), result, num4));
                    }
                }
            }
        }
        finally
        {
            ((IDisposable)sr).Dispose();
        }

        // Triangles are read after the reader is disposed, still using the indexBase set while
        // this file was parsed.
        if (readTriangles)
        {
            string trgPath = Path.ChangeExtension(path, ".trg");
            if (File.Exists(trgPath))
                ReadTriangles(trgPath, readSlopeAspects);
        }

        return dtm;
    }

    public List<IIndexedValues> ReadTriangles(string path) {
        return ReadTriangles(path, readSlopeAspects: false);
    }

    private List<IIndexedValues> ReadTriangles(string path, bool readSlopeAspects) {
        StreamReader streamReader = new StreamReader(path);
        try
        {
            string[] s;
            if (!TryReadFields(streamReader, out s))
                throw new Exception("Invalid TRG file");

            // The count is field 0 and the version, when a third header field exists, is field 2;
            // versions above 1 are reported through MessageQueue without checking IsEnabled, and
            // reading continues.
            int v = int.Parse(s[0]);
            int w = 0;
            bool flag = false;
            if (s.Length > 2)
            {
                w = int.Parse(s[2]);
                flag = true;
            }

            if (w > 1)
            {
                MessageQueue.GetInstance().MoveEntry("Unknown TRG file version", "UnknownTrgVersion");
            }

            List<IIndexedValues> list = new List<IIndexedValues>();
            for (int i = 0; i < v; i++)
            {
                if (!TryReadFields(streamReader, out s))
                    throw new Exception("Invalid TRG file");

                if (s.Length < 4)
                    throw new Exception("Invalid triangle");

                // Each line holds a triangle number and three vertex indices, each shifted by
                // indexBase from the last graph load.
                IndexedTriangle triangle = new IndexedTriangle(int.Parse(s[1]) - indexBase, int.Parse(s[2]) - indexBase, int.Parse(s[3]) - indexBase);
                if (w > 0 & flag)
                {
                    int result = 0;
                    // If a value fails to parse, this triangle gets 0 and flag turns false, so
                    // later triangles are not assigned lsa at all.
                    flag = int.TryParse(s[4], out result);
                    triangle.lsa = result;
                }

                list.Add(triangle);
            }

            if (readSlopeAspects)
            {
                string s2 = Path.ChangeExtension(path, ".lsa");
                if (File.Exists(s2))
                    ReadSlopeAspects(s2, v);
            }

            return list;
        }
        finally
        {
            ((IDisposable)streamReader).Dispose();
        }
    }

    private double[] ReadSlopeAspects(string path, int count) {
        double[] result = null;
        StreamReader streamReader = new StreamReader(path);
        try
        {
            string[] s;
            if (!TryReadFields(streamReader, out s))
                throw new Exception("Invalid LSA file");

            // The first line must hold the same count as the triangle file; on a mismatch a
            // message is posted and null is returned without reading further.
            if (int.Parse(s[0]) != count)
            {
                MessageQueue.GetInstance().MoveEntry("Discordant TRG-LSA trianle number", "DiscordantTrianleNumber");
                return null;
            }

            result = new double[count];
            for (int i = 0; i < count; i++)
            {
                if (!TryReadFields(streamReader, out s))
                    throw new Exception("Invalid LSA file");

                // Each value line must have exactly two fields, and the value is field 1.
                if (s.Length != 2)
                    throw new Exception("Invalid triangle");

                result[i] = double.Parse(s[1], numberFormat);
            }
        }
        finally
        {
            ((IDisposable)streamReader).Dispose();
        }

        return result;
    }

    /// <summary>
    /// Parses a stand-alone edge list in the same layout as the edge section of a network file.
    /// indexBase is zeroed here and never set, so indices are taken as zero-based and checked
    /// against vertexCount. Returns null when the count is zero or less.
    /// </summary>
    public List<IndexTriple2> ReadConnections(string path, int vertexCount) {
        List<IndexTriple2> list = null;
        indexBase = 0;
        StreamReader streamReader = new StreamReader(path);
        try
        {
            string[] s;
            if (!TryReadFields(streamReader, out s))
                throw new Exception("Invalid VBC file, Invalid TIN number");

            int num = int.Parse(s[0]);
            int num2 = 0;
            if (s.Length > 1)
                num2 = int.Parse(s[1]);

            if (num > 0)
                list = new List<IndexTriple2>();

            for (int i = 0; i < num; i++)
            {
                if (!TryReadFields(streamReader, out s))
                    throw new Exception("Invalid VBC file, Invalid TIN number");

                if (s.Length < 3)
                    throw new Exception("Invalid vertex");

                int num3 = int.Parse(s[1]) - indexBase;
                int num4 = int.Parse(s[2]) - indexBase;
                int aht = 0;
                if (num2 > 0 && s.Length > 3)
                    aht = int.Parse(s[3]);

                if (num3 < 0 || num3 >= vertexCount)
                {
                    if (MessageQueue.IsEnabled())
                    {
                        MessageQueue.GetInstance().MoveEntry("Invalid index 1 TIN entry", "ErrorParsingVbc");
                    }

                    continue;
                }

                if (num4 < 0 || num4 >= vertexCount)
                {
                    if (MessageQueue.IsEnabled())
                    {
                        MessageQueue.GetInstance().MoveEntry("Invalid index 2 TIN entry", "ErrorParsingVbc");
                    }

                    continue;
                }

                list.Add(new IndexTriple2(num3, num4, aht));
            }
        }
        finally
        {
            ((IDisposable)streamReader).Dispose();
        }

        return list;
    }
}
