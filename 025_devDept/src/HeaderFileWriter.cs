/*
 * Holds four independent types. The first is a text exporter that writes fixed opening lines, a
 * global block whose sequence numbers are shifted by how many lines the product data needed, then
 * every entity's directory entries followed by every entity's parameter data. Next come a record
 * of header variables with a private handler slot, and a scene node that counts the triangles hit
 * inside a pixel-sized box around a pointer and stores the count in Depth. The last is a graph
 * node that wraps a surface core with two texture-coordinate arrays and clones its whole subtree.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

/// <summary>
/// Class for exporting IGES files.
/// </summary>
internal sealed class HeaderFileWriter : RecordWriterBase
{
    /// <summary>
    /// Destination for every line; WriteDocument closes it only when progress reporting asks to
    /// stop.
    /// </summary>
    TextWriter export;

    public HeaderFileWriter(TextWriter exportIgesTextWriter)
    {
        this.export = exportIgesTextWriter;
    }

    /// <summary>
    /// Method to write the export file.
    /// </summary>
    /// <param name="entityArray">Entities to write.</param>
    /// <param name="productId">Product Identifier.</param>
    /// <param name="author">Author name.</param>
    /// <param name="organization">Author Organization name.</param>
    /// <param name="fileName">File name.</param>
    /// <param name="systemVersion">System version.</param>
    /// <param name="unitType">Enumerator for unit type (u).</param>
    /// <param name="scale">Model scale factor to apply.</param>
    public void WriteDocument(List<Element4> entityArray, string productId, string author, string organization, string fileName, string systemVersion, linearUnitsType unitType, double scale)
    {
        // The first four lines are fixed text and take no sequence number argument.
        export.WriteLine(StringLookup.GetString(1159810939));

        export.WriteLine(StringLookup.GetString(1159811010));

        export.WriteLine(StringLookup.GetString(1159810601));

        export.WriteLine(StringLookup.GetString(1159810638));

        int offset1 = 0; string unitName = string.Empty;
        int numLines;

        // The product identifier is length-prefix encoded and followed by a terminator string. If
        // the result fits in 72 characters it goes on one line; otherwise it is split into
        // 72-character chunks.
        string authorData = TextCodec.EncodeLengthPrefixed(productId) + StringLookup.GetString(1159775992);
        if (authorData.Length <= 72)
        {
            numLines = 1;
            export.WriteLine(StringLookup.GetString(1159810664), authorData);
        }
        else
        {
            // For 150 characters, Ceiling(150 / 72) = 3, giving chunks of 72, 72 and 6 characters
            // numbered 2, 3 and 4. numLines then offsets every later sequence number, so the
            // file-name line becomes 2 + 3 = 5.
            numLines = (int)Math.Ceiling((double)authorData.Length / 72);

            for (int i = 0; i < numLines; i++)
            {
                int startIndex = 72 * i;
                // The last chunk takes only what remains, so Substring never runs past the end;
                // for 150 characters the third chunk starts at 144 with length 6.
                int length = startIndex + 72 < authorData.Length ? 72 : authorData.Length - startIndex;
                export.WriteLine(StringLookup.GetString(1159810678), authorData.Substring(startIndex, length), 2 + i);
            }
        }

        // The file name is cut to its first 68 characters before encoding; author and organization
        // get the same limit below. All three must be non-null, because .Length is read directly.
        string name = fileName.Length > 68 ? fileName.Substring(0, 68) : fileName;

        export.WriteLine(StringLookup.GetString(1159810678), TextCodec.EncodeLengthPrefixed(name) + StringLookup.GetString(1159775992), 2 + numLines);

        authorData = StringLookup.GetString(1159810690) + systemVersion;
        export.WriteLine(StringLookup.GetString(1159810678), TextCodec.EncodeLengthPrefixed(authorData) + StringLookup.GetString(1159775992), 3 + numLines);
        // The lines numbered 4 + numLines and 5 + numLines are fixed strings that take only their
        // sequence number.
        export.WriteLine(StringLookup.GetString(1159810705), 4 + numLines);

        export.WriteLine(StringLookup.GetString(1159810814), 5 + numLines);

        // Each supported unit sets an integer code and a unit name for the unit line; Millimeters,
        // for example, gives code 2. Any other value throws, and the lines already written stay in
        // export.
        switch (unitType)
        {
            case linearUnitsType.Inches:
                {
                    offset1 = 1;
                    unitName = StringLookup.GetString(1159810305);
                    break;
                }

            case linearUnitsType.Microinches:
                {
                    offset1 = 11;
                    unitName = StringLookup.GetString(1159810359);
                    break;
                }

            case linearUnitsType.Mils:
                {
                    offset1 = 8;
                    unitName = StringLookup.GetString(1159810365);
                    break;
                }

            case linearUnitsType.Feet:
                {
                    offset1 = 4;
                    unitName = StringLookup.GetString(1159810330);
                    break;
                }

            case linearUnitsType.Miles:
                {
                    offset1 = 5;
                    unitName = StringLookup.GetString(1159810323);
                    break;
                }

            case linearUnitsType.Millimeters:
                {
                    offset1 = 2;
                    unitName = StringLookup.GetString(1159838101);
                    break;
                }

            case linearUnitsType.Centimeters:
                {
                    offset1 = 10;
                    unitName = StringLookup.GetString(1159838126);
                    break;
                }

            case linearUnitsType.Meters:
                {
                    offset1 = 6;
                    unitName = StringLookup.GetString(1159766041);
                    break;
                }

            case linearUnitsType.Kilometers:
                {
                    offset1 = 7;
                    unitName = StringLookup.GetString(1159810340);
                    break;
                }

            case linearUnitsType.Microns:
                {
                    offset1 = 9;
                    unitName = StringLookup.GetString(1159766492);
                    break;
                }

            default:
                {
                    throw new Exception(StringLookup.GetString(1159834594) + unitType.ToString());
                }
        }

        // The unit line combines the code, the encoded unit name and DateTime.Now, so the output
        // differs from run to run even for the same input.
        string unitData = string.Format(StringLookup.GetString(1159810377), offset1, TextCodec.EncodeLengthPrefixed(unitName), System.DateTime.Now);
        export.WriteLine(StringLookup.GetString(1159810678), unitData, 6 + numLines);
        // Both numbers use the invariant culture, so the decimal separator is a period whatever
        // the machine's locale. The first is a fixed 1e-8 and the second is the caller's scale.
        export.WriteLine(StringLookup.GetString(1159810678), ((double)0.00000001).ToString(StringLookup.GetString(1159767494), CultureInfo.InvariantCulture.NumberFormat) + StringLookup.GetString(1159775992), 7 + numLines);
        export.WriteLine(StringLookup.GetString(1159810678), scale.ToString(StringLookup.GetString(1159767494), CultureInfo.InvariantCulture.NumberFormat) + StringLookup.GetString(1159775992), 8 + numLines);

        string authorData1 = author.Length > 68 ? author.Substring(0, 68) : author;
        export.WriteLine(StringLookup.GetString(1159810678), TextCodec.EncodeLengthPrefixed(authorData1) + StringLookup.GetString(1159775992), 9 + numLines);

        string organization1 = organization.Length > 68 ? organization.Substring(0, 68) : organization;
        export.WriteLine(StringLookup.GetString(1159810678), TextCodec.EncodeLengthPrefixed(organization1) + StringLookup.GetString(1159775992), 10 + numLines);

        // This line closes the global block, at sequence number 11 + numLines, which the final
        // line repeats.
        export.WriteLine(StringLookup.GetString(1159810422), 11 + numLines);

        // d and p are the next directory and parameter line numbers, both starting at 1, and each
        // entity advances them by ref. Their values minus 1 are the counts in the final line, so
        // an empty list writes 0 and 0.
        int d = 1;
        int p = 1;
        int tot = entityArray.Count;
        // Progress runs over twice the entity count because each entity is visited once per pass;
        // 10 entities report 1 to 10 in the first loop and 11 to 20 in the second.
        int maxCounter = tot * 2;

        // Every directory entry is written before any parameter data, so merging the two loops
        // would change the order of the file.
        for (int i = 0; i < tot; i++)
        {
            entityArray[i].WriteDirectoryEntry(export, ref d);
            // If ReportProgress returns false, the writer is closed and the method returns at
            // once, so a cancelled export has no final line.
            if (ReportProgress((i + 1), maxCounter) == false) { export.Close(); return; }
        }
        for (int i = 0; i < tot; i++)
        {
            entityArray[i].WriteParameterData(export, ref p);
            if (ReportProgress((tot + i + 1), maxCounter) == false) { export.Close(); return; }
        }

        // Final line
        export.WriteLine(StringLookup.GetString(1159810458), 11 + numLines, d - 1, p - 1);
    }
}

/// <summary>
/// Plain data holder with public fields and no logic; only the handler is private, reached through
/// GetHandler and SetHandler. Each EntryRecord field starts with its own new instance, while fields
/// without an initializer keep their type's default until assigned.
/// </summary>
internal sealed class HeaderVariables : IHandlerSlot
{
    private Annotation handler;
    public Settings Tables;
    public char HeaderFlagA;
    public BlockInfo ReferenceA;
    public uint CountA;
    public char FlagB;
    public uint CountB;
    public Vec3Store HandleA;
    public Vec3Store HandleB;
    public char FlagC;
    public double ScaleA;
    public Vec3Store HandleC;
    public char FlagD;
    public uint CountC;
    public ushort IndexA;
    public Vec3Store HandleD;
    public uint CountD;
    public uint CountE;
    public ulong LargeValue;
    public double[] ScaleArrayA;
    public double[] ScaleArrayB;
    public ArcData[] ArcArray;
    public char FlagE;
    public uint CountF;
    public char FlagF;
    public char FlagG;
    public ushort IndexB;
    public double ScaleB;
    public double ScaleC;
    public char FlagH;
    public char FlagI;
    public char FlagJ;
    public ushort IndexC;
    public ushort IndexD;
    public ushort IndexE;
    public BlockInfo ReferenceB;
    public BlockInfo ReferenceC;
    public BlockInfo ReferenceD;
    public double ScaleD;
    public double ScaleE;
    public double ScaleF;
    public char FlagK;
    public uint CountG;
    public char FlagL;
    public uint CountH;
    public ushort IndexF;
    public ushort IndexG;
    public ushort IndexH;
    public ushort IndexI;
    public ushort IndexJ;
    public ushort IndexK;
    public ushort IndexL;
    public ushort IndexM;
    public ushort IndexN;
    public ushort IndexO;
    public ushort IndexP;
    public ushort IndexQ;
    public ushort IndexR;
    public ushort IndexS;
    public ushort IndexT;
    public ushort IndexU;
    public ushort IndexV;
    public ushort IndexW;
    public char FlagM;
    public uint CountI;
    public ushort ShortValue01;
    public ushort ShortValue02;
    public ushort ShortValue03;
    public ushort ShortValue04;
    public ushort ShortValue05;
    public ushort ShortValue06;
    public ushort ShortValue07;
    public ushort ShortValue08;
    public ushort ShortValue09;
    public ushort ShortValue10;
    public ushort ShortValue11;
    public ushort ShortValue12;
    public ushort ShortValue13;
    public ushort ShortValue14;
    public ushort ShortValue15;
    public ushort ShortValue16;
    public ushort ShortValue17;
    public ushort ShortValue18;
    public BlockInfo ReferenceE;
    public BlockInfo ReferenceF;
    public BlockInfo ReferenceG;
    public BlockInfo[] ReferenceArray;
    public BlockInfo ReferenceH;
    public BlockInfo ReferenceI;
    public BlockInfo ReferenceJ;
    public BlockInfo ReferenceK;
    public ushort ShortValue19;
    public Vec3Store HandleE;
    public uint CountJ;
    public uint CountK;
    public uint CountL;
    public double ScaleG;
    public uint CountM;
    public uint CountN;
    public uint CountO;
    public MeasurementRecord[] DimensionArray;
    public uint CountP;
    public Block2[] BlockArray;
    public EntryRecord EntityListA = new EntryRecord();
    public EntryRecord EntityListB = new EntryRecord();
    public EntryRecord EntityListC = new EntryRecord();
    public EntryRecord EntityListD = new EntryRecord();
    public EntryRecord EntityListE = new EntryRecord();
    public EntryRecord EntityListF = new EntryRecord();
    public EntryRecord EntityListG = new EntryRecord();
    public EntryRecord EntityListH = new EntryRecord();
    public EntryRecord EntityListI = new EntryRecord();
    public EntryRecord EntityListJ = new EntryRecord();
    public EntryRecord EntityListK = new EntryRecord();
    public EntryRecord EntityListL = new EntryRecord();
    public EntryRecord EntityListM = new EntryRecord();
    public EntryRecord EntityListN = new EntryRecord();
    public EntryRecord EntityListO = new EntryRecord();
    public EntryRecord EntityListP = new EntryRecord();
    public EntryRecord EntityListQ = new EntryRecord();
    public EntryRecord EntityListR = new EntryRecord();
    public EntryRecord EntityListS = new EntryRecord();
    public EntryRecord EntityListT = new EntryRecord();
    public EntryRecord EntityListU = new EntryRecord();
    public EntryRecord EntityListV = new EntryRecord();
    public EntryRecord EntityListW = new EntryRecord();
    public EntryRecord EntityListX = new EntryRecord();

    public Annotation GetHandler()
    {
        return handler;
    }

    public void SetHandler(Annotation value)
    {
        handler = value;
    }
}

/// <summary>
/// Counts how many triangles from its data source are hit by a pointer query and stores that count
/// in Depth.
/// </summary>
internal sealed class SpatialQueryOperation : SourceSceneNode
{
    /// <summary>
    /// Starts with Depth 0, Flags 1 and no Context. The DataSource created here is disposed
    /// together with this node.
    /// </summary>
    public SpatialQueryOperation()
    {
        Depth = 0;
        Context = null;
        Flags = 1;
        Source = new DataSource();
    }

    /// <summary>
    /// Releases the source before the base class runs its own cleanup; the null check covers a
    /// Source that was set to null.
    /// </summary>
    public override void Dispose()
    {
        if (Source != null)
            Source.Dispose();
        
        base.Dispose();
    }

    /// <summary>
    /// Stores the target, then rebuilds the source: Clear drops earlier contents, SetRange uses
    /// Flags (1 unless changed), and Bounds uses the target's zoom factor. A later change to Flags
    /// has no effect until SetTarget is called again.
    /// </summary>
    public override void SetTarget(Context target)
    {
        this.Target = target;

        Source.Clear();
        Source.SetRange((int)Flags);
        Source.Bounds(target.ZoomFactor);
    }

    public override void ComputePointerLine(ControlPoint point)
    {
        ProcessRegion(point);
    }

    public override void Update()
    {
    }

    /// <summary>
    /// Context must be non-null here: the constructor sets it to null, and SetTarget assigns Target
    /// rather than Context.
    /// </summary>
    protected void ProcessRegion(ControlPoint point)
    {
        // Depth is cleared first, so if anything below throws it reads 0 rather than the previous
        // count.
        Depth = 0;

        double pixelSize;
        pixelSize = Context.PixelSize();

        // The search box is the point widened by one pixel size on each side; point (10, 20) with
        // a pixel size of 0.5 gives x 9.5 to 10.5 and y 19.5 to 20.5.
        double xMinSearch = point.X - pixelSize;
        double xMaxSearch = point.X + pixelSize;
        double yMinSearch = point.Y - pixelSize;
        double yMaxSearch = point.Y + pixelSize;

        int i = 0;

        // A triangle counts only if it passes both the box test and the sphere targeting test;
        // each one that does goes to TriangleHitTest with a null third argument and increments i.
        foreach (ShellTriangle triangle in Source.Collect(Context, point))
        {
            // Broadphase test.
            if (Context.TriangleInsideBox(triangle.Range.Upper, triangle.Range.Lower, xMinSearch, xMaxSearch, yMinSearch, yMaxSearch))
            {
                // Targeting test
                if (point.TargetsSphere(triangle))
                {
                    Context.TriangleHitTest(point, triangle, null);
                    i++;
                }
            }
        }

        // Depth ends as the number of triangles that passed both tests, not the number Collect
        // returned.
        Depth = i;
    }
}

/// <summary>
/// Pairs a SurfaceCore with two float arrays. Count, indices and ranges come from the core, while
/// the arrays only travel with it through Clone and FromSource.
/// </summary>
internal sealed class SurfaceWrapper : GraphNode
{
    private SurfaceCore surface;
    private float[] textureCoordinates;
    private float[] textureCoordinates2;

    public SurfaceWrapper(SurfaceCore surface, float[] textureCoordinates, float[] textureCoordinates2)
    {
        this.surface = surface;
        this.textureCoordinates = textureCoordinates;
        this.textureCoordinates2 = textureCoordinates2;
    }

    public override int GetCount()
    {
        return surface.GetCount();
    }

    public override int[] GetIndices()
    {
        return surface.GetIndices();
    }

    public override int[] GetRanges()
    {
        return surface.GetRanges();
    }

    /// <summary>
    /// Builds a separate node: the core is cloned and both arrays are copied through
    /// ArrayCodecHelpers. Dependencies and mappings are passed on as this node's getters return
    /// them, and the parent is set to destinationModel. Each child is cloned with the new node as
    /// its destination, so the whole subtree is reparented.
    /// </summary>
    public override GraphNode Clone(GraphNode destinationModel)
    {
        SurfaceWrapper result = new SurfaceWrapper(surface.Clone(), ArrayCodecHelpers.CopyArray(textureCoordinates), ArrayCodecHelpers.CopyArray(textureCoordinates2));
        result.SetDependencies(GetDependencies());
        result.SetMappings(GetMappings());
        result.SetParent(destinationModel);

        foreach (GraphNode entity in GetChildren())
        {
            result.AddChild(entity.Clone(result));
        }

        return result;
    }

    /// <summary>
    /// Reads the decompressed blob first and then the core from the same reader; this order has to
    /// match the stream. Both float arrays come from the blob, not from the core.
    /// </summary>
    public static SurfaceWrapper FromSource(Reader fin)
    {
        ByteReader decomp = fin.ReadDecompressFieldsBlob();
        SurfaceCore core = SurfaceCore.Deserialize(fin);
        return new SurfaceWrapper(core, decomp.Float1Array(), decomp.Float2Array());
    }
}
