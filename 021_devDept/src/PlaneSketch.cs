/*
 * Represents a plane as an entity that writes and reads itself through three sub-entities: an
 * origin point label, a Z axis vector and an X axis vector. CreateSubEntities records each
 * sub-entity's index before assigning it, WriteFields writes those indices as references,
 * ReadIndices restores them from a parsed line, and GetPlane rebuilds the plane from an entity
 * list. Form 1 means the X axis is present; other forms use only the origin and the Z axis.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

internal sealed class PlaneSketch : EntityBase {

    #region Fields

    private int                 originIndex;
    private int                 axisZIndex;
    private int                 axisXIndex;
    private Plane               plane;

    #endregion

    #region Constructors

    public PlaneSketch(Plane plane, string layer) : base(StringResolver.Lookup(966157161), false, layer, Color.Black) {
        this.plane = plane;
        TypeCode = 190;
        TypeName = StringResolver.Lookup(965893795);
        Form = 1;
    }

    public PlaneSketch(int index, int layer) : base(index, 0, 0, 0, true, false, layer) { }

    #endregion

    #region Methods

    public override void CreateSubEntities(ref int index, string layer) {
        PointLabel origin = new PointLabel(plane.Origin, false, layer, Color.Black);
        // The index is captured before AssignIndex advances it by reference, so originIndex holds
        // the label's own index.
        originIndex = index;
        origin.AssignIndex(ref index);
        origin.SetLabel(StringResolver.Lookup(965886562));
        SubEntities.Add(origin);

        VectorEntity axisZ = new VectorEntity(plane.AxisZ, layer);
        axisZIndex = index;
        axisZ.AssignIndex(ref index);
        SubEntities.Add(axisZ);

        VectorEntity axisX = new VectorEntity(plane.AxisX, layer);
        axisXIndex = index;
        axisX.AssignIndex(ref index);
        SubEntities.Add(axisX);
    }

    public override void WriteFields(Dictionary<string, int> indices) {
        base.WriteFields(indices);
        WriteReference(originIndex, ',');
        WriteReference(axisZIndex, ',');
        WriteReference(axisXIndex, ';');
    }

    public override void ReadIndices(string line, List<EntityBase> entities) {
        string[] fields = SplitFields(line);
        // Fields 1 to 3 hold the origin, Z axis and X axis indices, and the X axis field is read
        // only for Form 1.
        originIndex = StringUtility.ParseCount(fields[1]);
        ResolveReference(originIndex, entities);

        axisZIndex = StringUtility.ParseCount(fields[2]);

        if (Form == 1) { axisXIndex = StringUtility.ParseCount(fields[3]); }
    }

    public Plane GetPlane(List<EntityBase> entities) {
        // Stored indices are halved to find the list entry, so index 6 reads entities[3].
        var origin = (PointLabel) entities[originIndex / 2];
        var axisZ = (VectorEntity) entities[axisZIndex / 2];
        Plane result;
        if (Form == 1) {
            var axisX = (VectorEntity) entities[axisXIndex / 2];
            result = new Plane(origin.GetPosition(), axisX.Vector, Vector3D.Cross(axisZ.Vector, axisX.Vector));
        } else {
            result = new Plane(origin.GetPosition(), axisZ.Vector);
        }

        return result;
    }

    #endregion
}
