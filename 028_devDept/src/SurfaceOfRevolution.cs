/*
 * Represents an IGES surface of revolution, entity type 120: a generatrix curve swept about an
 * axis line from StartAngle to EndAngle. On export, CreateChildren numbers the axis and the
 * generatrix as child entities and stores their ids in StartLineId and EndLineId.
 * BuildParameterString then writes those two ids and the two angles. On import, ReadParameterData
 * parses the same four fields and passes each id to MarkDependent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using devDept.Geometry;
using devDept.Eyeshot.Iges;

internal sealed class SurfaceOfRevolution : Entity
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int StartLineId;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int EndLineId;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double StartAngle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double EndAngle;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private LineEntity axis;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Entity generatrix;

    public SurfaceOfRevolution(LineEntity axis, Entity generatrix, string layer)
        : base(StringResolver.GetString(-436470304), false, layer, System.Drawing.Color.Black)
    {
        StartAngle = 0;
        // The default sweep is a full turn, 0 to 2π radians.
        EndAngle = 2 * Math.PI;
        this.axis = axis;
        this.generatrix = generatrix;
        entityTypeNumber = 120;
        entityLabel = StringResolver.GetString(-436283764);
    }

    public SurfaceOfRevolution(double startAngle, double endAngle, Vector3D axis, Point3D center, Entity generatrix, bool visible, string layer, System.Drawing.Color color)
        : base(StringResolver.GetString(-436470304), visible, layer, color)
    {
        this.StartAngle = startAngle;
        this.EndAngle = endAngle;
        // The axis becomes a line from center to center + axis, so the vector gives both its
        // direction and its length.
        this.axis = new LineEntity(center, center + axis, false, StringResolver.GetString(-436526926), System.Drawing.Color.Black, false);
        this.generatrix = generatrix;
        entityTypeNumber = 120;
        entityLabel = StringResolver.GetString(-436283764);
    }

    /// <summary>
    /// Builds the entity from directory-entry numbers only; axis and generatrix stay unset, and the
    /// parameter fields are left to ReadParameterData.
    /// </summary>
    public SurfaceOfRevolution(int structureLineWeightNumber, int colorNumber, int lineFontPatternNumber, int levelNumber, bool visible, bool lineWeightMatters, int lineWeightNumber)
        : base(structureLineWeightNumber, colorNumber, lineFontPatternNumber, levelNumber, visible, lineWeightMatters, lineWeightNumber)
    {
    }

    public override void ReadParameterData(string parameterString, List<Entity> iChildren)
    {
        // Field 0 is skipped; fields 1 to 4 are, in order, the axis id, the generatrix id, the
        // start angle and the end angle.
        string[] split = Entity.ajnm(parameterString);
        StartLineId = IntParser.jif(split[1]);
        MarkDependent(StartLineId, iChildren);
        EndLineId = IntParser.jif(split[2]);
        MarkDependent(EndLineId, iChildren);
        StartAngle = Utility.DoubleParse(split[3]);
        EndAngle = Utility.DoubleParse(split[4]);
    }

    public override void CreateChildren(ref int structureCount, string layer)
    {
        base.CreateChildren(ref structureCount, layer);

        // first child
        axis.CreateChildren(ref structureCount, layer);
        // Each child's own children are numbered first, so the id taken here is the one AssignID
        // is about to give the axis.
        StartLineId = structureCount;
        axis.AssignID(ref structureCount);
        axis.StatusNumber = StringResolver.GetString(-436284990);
        children.Add(axis);

        // second child
        generatrix.CreateChildren(ref structureCount, layer);
        EndLineId = structureCount;
        generatrix.AssignID(ref structureCount);
        generatrix.StatusNumber = StringResolver.GetString(-436284990);
        children.Add(generatrix);
    }

    public override void BuildParameterString(Dictionary<string, int> temporaryEntityTable)
    {
        base.BuildParameterString(temporaryEntityTable);

        // The order must match ReadParameterData: two ids, then two angles, with ';' ending the
        // record.
        AddIntegerParameter(StartLineId, ',');
        AddIntegerParameter(EndLineId, ',');
        AddFloatingPointParameter(StartAngle, ',');
        AddFloatingPointParameter(EndAngle, ';');
    }
}
