/*
 * Provides a cursor, two parse features and a mesh reader. PlaneFrameFeature writes a plane frame
 * as child point and vector entities and reads it back; ReferenceFeature resolves an external-file
 * link in stages; MeshData2 turns a mesh stream into a flat list of coordinates.
 * PlaneFrameFeature's counter-taking SaveAsText must run before the dictionary one, because the
 * first records the ids that the second writes. ReferenceFeature advances one state per
 * ResolveState call and becomes streamable only once its link record is found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

internal sealed class SearchCursor
{
    /// <summary>
    /// EndIndex and LastIndex start at -1, below any valid list index, while StartIndex and Depth
    /// start at 0.
    /// </summary>
    public SearchCursor()
    {
        this.StartIndex = 0;
        this.EndIndex = -1;
        this.Depth = 0;
        this.LastIndex = -1;
    }

    public int StartIndex;
    public int EndIndex;
    public int Depth;
    public int LastIndex;
}

internal sealed class PlaneFrameFeature : EntityBase
{
    /// <summary>
    /// These fields hold the counter values given to the child entities when saving, or the ids
    /// read back by Deserialize; GetPlaneParameters halves them to index the family list.
    /// </summary>
    private int origin;
    private int axisZ;
    private int axisX;
    private double uRepeat;
    private double vRepeat;
    private Plane plane;

    /// <summary>
    /// _Type 198, the fixed id string and version 1 identify the record; version 1 is what makes
    /// Deserialize read axisX.
    /// </summary>
    public PlaneFrameFeature(Plane plane, double uRepeat, double vRepeat, string style)
        : base("PlateParameters", false, style, Color.Black)
    {
        this.plane = plane;
        this.uRepeat = uRepeat;
        this.vRepeat = vRepeat;
        _Type = 198;
        id = "PlateTextureParameters";
        _Version = 1;
    }

    /// <summary>
    /// Used when reading: the fields keep their defaults until Deserialize fills them.
    /// </summary>
    public PlaneFrameFeature(int id, int modificationType)
        : base(id, 0, 0, 0, true, false, modificationType)
    {
    }

    /// <summary>
    /// Each child takes the current counter as its id before its own SaveAsText advances it, so
    /// origin, axisZ and axisX refer to the three children in that order. Each child is also
    /// appended to base.children.
    /// </summary>
    public override void SaveAsText(ref int counter, string keyName)
    {
        EntityBase entity;

        entity = new PointLabel(this.plane.Origin, keyName);
        this.origin = counter;
        entity.SaveAsText(ref counter);
        base.children.Add(entity);

        entity = new VectorEntity(this.plane.AxisZ, keyName);
        this.axisZ = counter;
        entity.SaveAsText(ref counter);
        base.children.Add(entity);

        entity = new VectorEntity(this.plane.AxisX, keyName);
        this.axisX = counter;
        entity.SaveAsText(ref counter);
        base.children.Add(entity);
    }

    public override void SaveAsText(Dictionary<string, int> processed)
    {
        base.SaveAsText(processed);

        // The field order is origin, axisZ, uRepeat, vRepeat, axisX, matching data[1] to data[5]
        // in Deserialize; axisX is written last and ends the record with ';'.
        this.WriteInteger(this.origin, ',');
        this.WriteInteger(this.axisZ, ',');
        this.WriteDouble(this.uRepeat, ',');
        this.WriteDouble(this.vRepeat, ',');
        this.WriteInteger(this.axisX, ';');
    }

    public override void Deserialize(string line, List<EntityBase> family)
    {
        // data[0] is not read here; the fields start at data[1].
        var data = SplitLine(line);

        origin = StringUtility.ParseCount(data[1]);
        this.GetChild(origin, family);

        axisZ = StringUtility.ParseCount(data[2]);
        uRepeat = Utility.DoubleParse(data[3]);
        vRepeat = Utility.DoubleParse(data[4]);
        // axisX is read only for version 1 records; otherwise it keeps its prior value.
        if (_Version == 1)
            axisX = StringUtility.ParseCount(data[5]);
    }

    public void GetPlaneParameters(List<EntityBase> family, out Point3D origin, out Vector3D axisZ, out Vector3D axisX, out double uR, out double vR)
    {
        // Stored ids are halved to get the family position; for example, an origin id of 10 reads
        // family[5]. The entries must be a PointLabel and two VectorEntity objects, or the casts
        // throw.
        origin = ((PointLabel)family[this.origin / 2]).GetPosition();
        axisZ = ((VectorEntity)family[this.axisZ / 2]).Vector;
        axisX = ((VectorEntity)family[this.axisX / 2]).Vector;

        uR = uRepeat;
        vR = vRepeat;
    }
}

internal sealed class ReferenceFeature : Element2
{
    private int externalFile;
    internal LinkRecord ResolvedReference;

    /// <summary>
    /// externalFile starts at -1, and ResolveState runs once from the constructor, handling
    /// whichever state keyPosition holds after the base constructor.
    /// </summary>
    internal ReferenceFeature(int id, string style, string line, Hashtable processed) : base(id, style, line, processed)
    {
        this.externalFile = -1;
        this.ResolvedReference = null;
        this.ResolveState();
    }

    /// <summary>
    /// Advances at most one state per call: None parses the external file index, ExternalFile looks
    /// it up, and Final only confirms the element is streamable.
    /// </summary>
    internal override void ResolveState()
    {
        this.bStreamable = false;

        ParseState position = this.keyPosition;

        switch (position)
        {
            case ParseState.None:
                {
                    string line = this.blockLine;
                    string str = string.Empty;
                    int index = -1;
                    // The first top-level field is split off and stripped like the second but not
                    // kept; the second field, minus its first character, holds the index. Each
                    // field must be non-empty after Trim, or Remove throws.
                    ValueTextHelper.SplitTopLevelComma(ref line, ref str);
                    str = str.Trim();
                    str = str.Remove(0, 1);
                    ValueTextHelper.SplitTopLevelComma(ref line, ref str);
                    str = str.Trim();
                    str = str.Remove(0, 1);
                    // If parsing fails, TryParse sets index to 0, so externalFile becomes 0 rather
                    // than staying -1.
                    int.TryParse(str, out index);
                    this.externalFile = index;
                    this.bStreamable = false;
                    this.keyPosition = ParseState.ExternalFile;
                    break;
                }
            case ParseState.ExternalFile:
                {
                    // When no LinkRecord is found, the state stays ExternalFile and bStreamable
                    // stays false, so a later call retries the lookup.
                    this.ResolvedReference = this.GetReference(this.externalFile, this.blockTable) as LinkRecord;

                    if (this.ResolvedReference != null)
                    {
                        this.bStreamable = true;
                        this.keyPosition = ParseState.Final;
                    }

                    break;
                }
            case ParseState.Final:
                {
                    this.bStreamable = true;
                    break;
                }
        }
    }
}

internal sealed class MeshData2
{
    /// <summary>
    /// Only refinedFaces is stored; GetCoordinates returns that same list instance.
    /// </summary>
    public MeshData2(int count, int faceA, int faceB, IList<IList<int>> faces, IList<IList<int>> normals, IList<int> origin, IList<int> uRepeat, IList<int> vRepeat, IList<int> directionIndex, long dimCount, IList<IList<int>> bitField, IList<double> refinedFaces)
    {
        this.refinedFaces = refinedFaces;
    }

    /// <summary>
    /// Returns a flat list of coordinates, three values per point.
    /// </summary>
    public IList<double> GetCoordinates()
    {
        return this.refinedFaces;
    }

    /// <summary>
    /// Reads in stream order: a total count, a byte count of index lists, a byte mode, then
    /// mode-dependent index lists and a trailing 32-bit value. A negative mode throws
    /// ArgumentException.
    /// </summary>
    public static MeshData2 ReadMesh(EntitySnapshot input)
    {
        var source = input.GetSource();
        int total = source.ReadCount();
        int count = source.ReadByteValue();
        int faceA = source.ReadByteValue();

        IList<int> origin = new List<int>();
        IList<int> uRepeat = new List<int>();
        IList<int> vRepeat = new List<int>();
        IList<int> index = new List<int>();
        var refinedFaces = new List<double>();

        var faces = new List<IList<int>>();
        var normals = new List<IList<int>>();
        var bitFields = new List<IList<int>>();

        // Mode 0 reads count pairs of face and normal index lists.
        if (faceA == 0)
        {
            for (var i = 0; i < count; i++)
            {
                var faceIndex = IndexReader.ReadMappedIndices(input, ElementKind2.Int32);
                var normalIndex = IndexReader.ReadMappedIndices(input, ElementKind2.Int32);

                var bitField = new List<int>();
                for (var j = 0; j < faceIndex.Count; j++)
                {
                    // Packs the face index from bit 23 upward and the normal index below it; for
                    // example, face 3 and normal 5 give 3 * 8388608 + 5 = 25165829. normalIndex
                    // must be at least as long as faceIndex.
                    bitField.Add(((faceIndex[j] << 23) | normalIndex[j]));
                }

                bitFields.Add(bitField);
                faces.Add(faceIndex);
                normals.Add(normalIndex);
            }

            // Needs count of at least 3, and the second and third lists must be at least as long
            // as the first; each row adds one converted value from each of the three lists.
            var Af = bitFields[0];
            var Bf = bitFields[1];
            var Cf = bitFields[2];

            for (var i = 0; i < Af.Count; i++)
            {
                refinedFaces.Add(DataConversion.ExtractDouble(Af[i]));
                refinedFaces.Add(DataConversion.ExtractDouble(Bf[i]));
                refinedFaces.Add(DataConversion.ExtractDouble(Cf[i]));
            }
        }
        else if (faceA > 0)
        {
            origin = IndexReader.ReadMappedIndices(input, ElementKind2.Int32);
            uRepeat = IndexReader.ReadMappedIndices(input, ElementKind2.Int32);
            vRepeat = IndexReader.ReadMappedIndices(input, ElementKind2.Int32);
            index = IndexReader.ReadMappedIndices(input, ElementKind2.Int32);

            // A mode above 0 reads four parallel index lists, and CornerCalculator, built from the
            // mode value, turns each row into a point.
            var db = new CornerCalculator(faceA);
            for (var i = 0; i < index.Count; i++)
            {
                Point3D p = db.ComputeCorner(origin[i], uRepeat[i], vRepeat[i], index[i]);
                refinedFaces.Add(p.X);
                refinedFaces.Add(p.Y);
                refinedFaces.Add(p.Z);
            }
        }
        else
        {
            throw new ArgumentException("Invalid fileIndex: " + faceA.ToString());
        }

        // Read after the branch in both modes, so the stream position ends past the mesh data.
        long borderLength = source.ReadUInt32();

        return new MeshData2(total, count, faceA, faces, normals, origin, uRepeat, vRepeat, index, borderLength, bitFields, refinedFaces);

    }

    private IList<double> refinedFaces;
}
