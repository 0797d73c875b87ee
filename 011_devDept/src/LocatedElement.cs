/*
 * Pairs a linked entity with a level number and a 3D position, and carries both through a text
 * record. Prepare numbers the linked entity, stores the counter value in Level and adds the entity
 * as a child. WriteFlagEntry appends Level and the coordinates after the base entry, and
 * ProcessChildren reads them back from fields one to four.
 */
using System.Collections.Generic;
using devDept.Geometry;

internal sealed class LocatedElement : Entity2
{
    public int Level;
    public devDept.Geometry.Point3D Position;
    private Entity2 linkedEntity;

    /// <summary>
    /// Constructor. 
    /// </summary>
    public LocatedElement(Entity2 linked, devDept.Geometry.Point3D position, string name)
        : base(StringResources.GetString(923234295), false, name, System.Drawing.Color.Black)
    {
        linkedEntity = linked;
        Position = position;

        isFlagged = 122;
        label = StringResources.GetString(923233120);
    }

    /// <summary>
    /// Constructor 
    /// </summary>
    public LocatedElement(Entity2 linked, devDept.Geometry.Point3D position, bool flag, string name, System.Drawing.Color color)
        : base(StringResources.GetString(923234295), flag, name, color)
    {
        linkedEntity = linked;
        Position = position;

        isFlagged = 122;
        label = StringResources.GetString(923233120);
    }

    /// <summary>
    /// Constructor. 
    /// </summary>
    public LocatedElement(int first, int second, int third, int fourth, bool fifth, bool sixth, int seventh)
        : base(first, second, third, fourth, fifth, sixth, seventh)
    {}

    /// <summary>
    /// The order matters: Level, then X, Y and Z, separated by commas and ended by a semicolon,
    /// matching the field indices that ProcessChildren reads.
    /// </summary>
    public override void WriteFlagEntry(Dictionary<string, int> entries)
    {
        base.WriteFlagEntry(entries);
        AppendNumber(Level, ',');
        AppendFloat(Position.X, ',');
        AppendFloat(Position.Y, ',');
        AppendFloat(Position.Z, ';');
    }

    public override void ProcessChildren(string record, List<Entity2> entities)
    {
        string[] fields = SplitFields(record);

        // Field zero is left to the base format, and fields one to four hold Level and X, Y and Z.
        Level = StringCodec.ParseLengthPrefix(fields[1]);
        MarkHalfway(Level, entities);

        Position = new Point3D(Utility.DoubleParse(fields[2]),
            Utility.DoubleParse(fields[3]),
            Utility.DoubleParse(fields[4]));
    }

    public override void Prepare(ref int number, string text)
    {
        base.Prepare(ref number, text);
        linkedEntity.Prepare(ref number, text);

        // Level takes the counter as it stands after both Prepare calls, before AssignNumber is
        // called with it.
        Level = number;
        linkedEntity.AssignNumber(ref number);

        linkedEntity.SetName(StringResources.GetString(923229361));
        children.Add(linkedEntity);
    }
}
