/*
 * Serializes and parses a record that links a table id to a list of positions, one for each
 * wrapped procedure after the first. FinishDeserialization walks the wrapped procedures in order,
 * passing a running position v through each, and inserts a SectionRecord after every procedure.
 * The position reached after each SectionRecord becomes EndPosition for the first procedure or a
 * Positions entry for the rest. Serialize writes these values out, and ReadFields reads the same
 * field layout back and resolves each value as a reference.
 */
using System.Collections.Generic;

internal sealed class SequenceField : EntityBase
{
    #region Properties
    public int TableId;
    public int[] Positions;
    public bool IsEnabled;
    private int positionCount;
    public int EndPosition;

    private EntityBase[] wrappedProcedures;
    #endregion

    public SequenceField(int n11, EntityBase[] n12, bool n13, string ex, System.Drawing.Color co)
        : base(StringResolver.Lookup(966157161), n13, ex, co)
    {
        TableId = n11;
        wrappedProcedures = n12;

        // The procedure array needs at least one element. With three procedures there are two
        // Positions slots.
        Positions = new int[wrappedProcedures.Length - 1];

        c_opCode = 144;
        c_opCodeIdString = "IP";
    }

    public SequenceField(int n0, int n1, int n2, int n3, bool n4, bool n5, int n6)
        : base(n0, n1, n2, n3, n4, n5, n6)
    { }

    public override void Serialize(System.Collections.Generic.Dictionary<string, int> names)
    {
        base.Serialize(names);

        // The fields are the table id, a constant 1, the position count, EndPosition, then each
        // position. The ';' terminator goes on EndPosition when there are no positions, and
        // otherwise on the last position. For TableId 3, EndPosition 4 and Positions {5, 9}, this
        // gives 3,1,2,4,5,9;.
        WriteLong(TableId, ',');
        WriteLong(1, ',');
        WriteLong(Positions.Length, ',');
        if(Positions.Length != 0)
            WriteLong(EndPosition, ',');
        else
            WriteLong(EndPosition, ';');

        int lastIndex = Positions.Length - 1;
        if(Positions.Length > 1)
        {
            for(int i = 0; i < Positions.Length - 1; i++)
            { WriteLong(Positions[i], ','); }
            WriteLong(Positions[lastIndex], ';');
        }
        else if(Positions.Length == 1)
        {
            WriteLong(Positions[lastIndex], ';');
        }
    }

    public override void FinishDeserialization(ref int v, string re)
    {
        base.FinishDeserialization(ref v, re);

        EntityBase first = wrappedProcedures[0];
        EntityBase next;
        EntityBase element;
        int i;

        first.FinishDeserialization(ref v, re);
        int offset = v;

        first.AdvancePointer(ref v);
        first.SetDifferentOpCode(StringResolver.Lookup(965886562));

        c_nodes.Add(first);

        element = new SectionRecord(TableId, 0, offset, re);
        element.FinishDeserialization(ref v, re);
        EndPosition = v;

        element.AdvancePointer(ref v);
        element.SetDifferentOpCode(StringResolver.Lookup(965886562));

        c_nodes.Add(element);

        // Order matters, because each element reads v as the previous one left it. As a result,
        // c_nodes alternates between a procedure and its section record.
        for(i = 1; i < wrappedProcedures.Length; i++)
        {
            next = wrappedProcedures[i];
            next.FinishDeserialization(ref v, re);
            int tmp = v;
            next.AdvancePointer(ref v);
            next.SetDifferentOpCode(StringResolver.Lookup(965886562));

            c_nodes.Add(next);

            element = new SectionRecord(TableId, 0, tmp, re);
            element.FinishDeserialization(ref v, re);
            Positions[i - 1] = v;
            element.AdvancePointer(ref v);
            element.SetDifferentOpCode(StringResolver.Lookup(965886562));

            c_nodes.Add(element);
        }
    }

    public override void ReadFields(string line, List<EntityBase> entities)
    {
        string[] fields = EntityBase.SplitFields(line);
        TableId = StringUtility.ParseCount(fields[1]);
        ResolveReference(TableId, entities);
        // Field 2 holds the flag that Serialize writes as the constant 1. Field 3 gives the number
        // of positions, which start at field 5.
        IsEnabled = StringUtility.ParseCount(fields[2]) == 1;
        positionCount = StringUtility.ParseCount(fields[3]);
        EndPosition = StringUtility.ParseCount(fields[4]);
        ResolveReference(EndPosition, entities);

        Positions = new int[positionCount];
        if(positionCount > 0)
        {
            for(int i = 0; i < Positions.Length; i++)
            {
                Positions[i] = StringUtility.ParseCount(fields[5 + i]);
                ResolveReference(Positions[i], entities);
            }
        }
    }
}
