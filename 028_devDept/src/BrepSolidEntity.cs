/*
 * Builds a solid entity record for IGES output and parses one on input. CreateChildren must run
 * before BuildParameterString. It gives IDs to the boundary entity, the curve entity and each
 * group of bqt objects, and adds them all to children. Each group yields one ID in PointIndices
 * and a flag in PointFlags. ReadParameterData fills the same arrays from a parsed parameter
 * string.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Iges = devDept.Eyeshot.Iges;

internal sealed class BrepSolidEntity : Iges.Entity
{
    // Fields
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int[] PointIndices;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool[] PointFlags;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private mn boundaryEntity;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bka curveEntity;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bqt[][] pointGroups;

    // Constructors
    public BrepSolidEntity(int a, int b, int c, int d, bool e, bool f, int g)
    : base(a, b, c, d, e, f, g) { }

    /// <summary>
    /// Only stores the parts; no IDs exist until CreateChildren runs.
    /// </summary>
    public BrepSolidEntity(mn f_Boundary, bka f_Curve3D, bqt[][] disconnectPts, bool writeEntityLabel, string layerName, System.Drawing.Color color)
    : base(StringResolver.GetString(-436277841), writeEntityLabel, layerName, color)
    {
        boundaryEntity = f_Boundary;
        curveEntity = f_Curve3D;
        pointGroups = disconnectPts;

        entityTypeNumber = 186;
        entityLabel = StringResolver.GetString(-436210664);
    }

    // Methods
    public override void CreateChildren(ref int count, string layerNameFromParent)
    {
        base.CreateChildren(ref count, layerNameFromParent);

        // count is the next free ID, so reading it before AssignID captures the ID boundaryEntity
        // receives; curveEntity.spb gets that value.
        int curveIndex = count;
        boundaryEntity.AssignID(ref count);
        boundaryEntity.StatusNumber = StringResolver.GetString(-436284990);
        children.Add(boundaryEntity);

        curveEntity.spb(curveIndex);
        curveEntity.CreateChildren(ref count, layerNameFromParent);

        // Read after the curve's own children have used IDs, so this is the ID curveEntity
        // receives; every bqt in every group is pointed at it.
        int boundaryIndex = count;
        curveEntity.AssignID(ref count);
        curveEntity.StatusNumber = StringResolver.GetString(-436284990);
        children.Add(curveEntity);

        PointIndices = new int[pointGroups.Length];
        PointFlags = new bool[pointGroups.Length];
        for (int i = 0; i < pointGroups.Length; i++)
        {
            PointIndices[i] = CreateHatchGenerals(pointGroups[i], ref count, boundaryIndex);
            // CreateChildren always sets true; only ReadParameterData can yield false.
            PointFlags[i] = true;
        }
    }

    /// <summary>
    /// Each bqt assigns IDs to its children before itself. The my entity listing the group's IDs
    /// and flags is numbered last, and its ID is returned.
    /// </summary>
    private int CreateHatchGenerals(bqt[] list, ref int count, int boundaryIndex)
    {
        int listCount = list.Length;
        bqt openingBoundary;
        int[] pointIndeces = new int[listCount];
        bool[] displayFlags = new bool[listCount];
        for (int i = 0; i < listCount; i++)
        {
            openingBoundary = list[i];
            openingBoundary.vel = boundaryIndex;
            displayFlags[i] = openingBoundary.veo;
            openingBoundary.CreateChildren(ref count, layerName);

            pointIndeces[i] = count;
            openingBoundary.AssignID(ref count);
            openingBoundary.StatusNumber = StringResolver.GetString(-436284990);
            children.Add(openingBoundary);
        }

        my conicArc = new my(pointIndeces, displayFlags, layerName);

        int number = count;
        conicArc.AssignID(ref count);
        conicArc.StatusNumber = StringResolver.GetString(-436284990);
        children.Add(conicArc);

        return number;
    }

    public override void BuildParameterString(Dictionary<string, int> map)
    {
        base.BuildParameterString(map);
        // Layout: first ID and flag, the count of the rest, then ID/flag pairs, with ';' ending
        // the record. Three entries give i0,f0,2,i1,f1,i2,f2; and one gives i0,f0,0;
        AddIntegerParameter(PointIndices[0], ',');
        AddIntegerParameter(Convert.ToByte(PointFlags[0]), ',');

        AddIntegerParameter(PointIndices.Length - 1, PointIndices.Length > 1 ? ',' : ';');

        int totCount = PointIndices.Length;
        // Covers only the middle entries; the last pair is written apart so it can end with ';'.
        for (int i = 1; i < totCount - 1; i++)
        {
            AddIntegerParameter(PointIndices[i], ',');
            AddIntegerParameter(Convert.ToByte(PointFlags[i]), ',');
        }
        if (totCount > 1)
        {
            AddIntegerParameter(PointIndices[totCount - 1], ',');
            AddIntegerParameter(Convert.ToByte(PointFlags[totCount - 1]), ';');
        }
    }

    public override void ReadParameterData(string parameters, List<Iges.Entity> nextEntity)
    {
        string[] parameters1 = Iges.Entity.ajnm(parameters);
        int i;
        // Field 3 counts the extra entries, and the arrays get one more slot for fields 1 and 2.
        // For a count of 2, the pairs come from fields 4–5 and 6–7.
        int parametersListCount = IntParser.jif(parameters1[3]);
        PointIndices = new int[parametersListCount + 1];
        PointFlags = new bool[parametersListCount + 1];

        int index = IntParser.jif(parameters1[1]);
        // Only the value 1 reads as true.
        bool visFlag = (IntParser.jif(parameters1[2]) == 1);

        PointIndices[0] = index;
        PointFlags[0] = visFlag;

        for (i = 0; i < parametersListCount; i++)
        {
            PointIndices[i + 1] = IntParser.jif(parameters1[4 + (i * 2)]);
            PointFlags[i + 1] = (IntParser.jif(parameters1[5 + (i * 2)]) == 1);
        }
    }
}
