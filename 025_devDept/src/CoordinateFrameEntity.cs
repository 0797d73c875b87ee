using System.Collections.Generic;
using System.Linq;
using System.Text;
using devDept.Geometry;
using devDept.Graphics;

/// <summary>
/// Plane with a width and height, stored as references to a point child and two direction children.
/// </summary>
internal sealed class CoordinateFrameEntity : Element4
{
    private int origin;
    private int normalVector;
    private int normalVectorX;
    private double width;
    private double height;
    private Plane plane;

    #region constructors
    /// <summary>
    /// Initializes a new instance from a plane and its size.
    /// </summary>
    /// <param name="p">Cartesian system</param>
    /// <param name="w">Width</param>
    /// <param name="h">Height</param>
    /// <param name="name">Name</param>
    public CoordinateFrameEntity(Plane p, double w, double h, string name) : base(StringLookup.GetString(1159777672), false, name, System.Drawing.Color.Black)
    {
        plane = p;
        width = w;
        height = h;
        serializationCode = SerializationCode.RectangleInPlane;
        serializationName = StringLookup.GetString(1159810257);
        version = 1;
    }

    public CoordinateFrameEntity(int code, int exceed) : base(code, 0, 0, 0, true, false, exceed) { }
    #endregion

    #region protected methods

    /// <summary>
    /// Prepares the current instance for serialization.
    /// </summary>
    public override void PrepareChildren(ref int progressiveCode, string layerName)
    {
        // Children must be added in this order (origin, Z axis, X axis); each field keeps the code
        // assigned just before its child.
        Element4 point = new PointRecord2(plane.Origin, layerName);
        origin = progressiveCode;
        point.AssignCode(ref progressiveCode);
        children.Add(point);

        Element4 line = new DirectionRecord(plane.AxisZ, layerName);
        normalVector = progressiveCode;
        line.AssignCode(ref progressiveCode);
        children.Add(line);

        line = new DirectionRecord(plane.AxisX, layerName);
        normalVectorX = progressiveCode;
        line.AssignCode(ref progressiveCode);
        children.Add(line);
    }

    /// <summary>
    /// Prepares dictionary for regeneration phase.
    /// </summary>
    /// <param name="dictionary">The dictionary</param>
    public override void WriteValues(Dictionary<string, int> dictionary)
    {
        base.WriteValues(dictionary);
        // Field order must match ReadValues: origin, normal, width, height, then the X axis,
        // ending the record with ';'.
        WriteInt(origin, ',');
        WriteInt(normalVector, ',');
        WriteDouble(width, ',');
        WriteDouble(height, ',');
        WriteInt(normalVectorX, ';');
    }

    /// <summary>
    /// Regenerates all complementary geometry.
    /// </summary>
    /// <param name="tokens">The serialized line</param>
    /// <param name="writtenEntities">List of entities</param>
    public override void ReadValues(string tokens, List<Element4> writtenEntities)
    {
        string[] splitted = SplittedFileLine(tokens);

        origin = TextCodec.ParseLengthValue(splitted[1]);
        ResolveReference(origin, writtenEntities);

        normalVector = TextCodec.ParseLengthValue(splitted[2]);

        width = Utility.DoubleParse(splitted[3]);

        height = Utility.DoubleParse(splitted[4]);

        // Only version 1 records carry the X axis reference; older records leave it unset.
        if (version == 1)
        {
            normalVectorX = TextCodec.ParseLengthValue(splitted[5]);
        }
    }
    #endregion

    /// <summary>
    /// Outputs plane origin, axes and size.
    /// </summary>
    /// <param name="entities">Entities</param>
    /// <param name="origin">Origin</param>
    /// <param name="normalVector">Normal vector</param>
    /// <param name="normalVectorX">X axis</param>
    /// <param name="width">width</param>
    /// <param name="height">height</param>
    public void GetAxisData(List<Element4> entities, out Point3D origin, out Vector3D normalVector, out Vector3D normalVectorX,
                                      out double width, out double height)
    {
        // Stored codes are halved to index the entity list, so codes are assumed to step by two
        // per entity, e.g. code 6 maps to index 3.
        origin = ((PointRecord2)entities[this.origin / 2]).GetPosition();
        normalVector = ((DirectionRecord)entities[this.normalVector / 2]).normalizedDirection;
        normalVectorX = ((DirectionRecord)entities[this.normalVectorX / 2]).normalizedDirection;
        width = this.width;
        height = this.height;
    }
}
