using System;

internal sealed class FaceEntity2 : Entity2
{
    public int RootId;
    public int[] ChildIndices;
    internal int Level;
    Entity2 line;
    LoopRecord[] lines;
    internal bool Reversed;

    public FaceEntity2(Entity2 line, LoopRecord[] lines, bool sameDirection, string aName, System.Drawing.Color aColor) : base(StringResources.GetString(923234295), aColor.IsEmpty == false, aName, aColor)
    {
        this.line = line;
        this.lines = lines;
        this.Reversed = sameDirection;
        this.isFlagged = 510;
        this.label = StringResources.GetString(923234079);
    }

    public FaceEntity2(int startVertex, int endVertex, int childrenIndex, int childrenCount)
        : base(startVertex, childrenIndex, childrenCount, 0, true, false, endVertex)
    { }

    public override void Prepare(ref int num, string directory)
    {
        base.Prepare(ref num, directory);
        this.line.Prepare(ref num, directory);
        // RootId records the counter before the line is numbered, and ChildIndices does the same
        // for each loop.
        this.RootId = num;
        this.line.AssignNumber(ref num);
        this.line.SetName(StringResources.GetString(923229361));

        this.children.Add(this.line);
        int loopCount = this.lines.Length;
        this.ChildIndices = new int[loopCount];
        for (int i = 0; i < loopCount; i++)
        {
            LoopRecord loop = this.lines[i];
            loop.SetSecondValue(this.Level);
            // A loop is inverted when exactly one of Reversed and IsFixed is set. Flipping every
            // segment's sign and reversing their order makes it run in the opposite direction.
            if (this.Reversed ^ loop.IsFixed)
            {
                for (int j = 0; j < loop.Segments.Length; j++)
                {
                    loop.Segments[j].IsNegative = !loop.Segments[j].IsNegative;
                }
                System.Array.Reverse(loop.Segments);
            }
            this.ChildIndices[i] = num;
            loop.AssignNumber(ref num);
            loop.SetName(StringResources.GetString(923229361));
            this.children.Add(loop);
        }
    }

    /// <summary>
    /// This needs ChildIndices from AssignIds or ProcessChildren. With no loops, the index loopCount - 1
    /// is out of range.
    /// </summary>
    public override void WriteFlagEntry(System.Collections.Generic.Dictionary<string, int> dic)
    {
        base.WriteFlagEntry(dic);

        base.AppendNumber(this.RootId, ',');
        int loopCount = this.lines.Length;
        this.AppendNumber(loopCount, ',');
        // The constant 1 fills the field that ProcessChildren reads and discards from fields[3].
        this.AppendNumber(1, ',');

        for (int i = 0; i < loopCount - 1; i++)
        {
            this.AppendNumber(this.ChildIndices[i], ',');
        }
        this.AppendNumber(this.ChildIndices[loopCount - 1], ';');
    }

    public override void ProcessChildren(string s, System.Collections.Generic.List<Entity2> ao)
    {
        // The field layout mirrors WriteFlagEntry: [1] RootId, [2] loop count, [3] ignored, [4...]
        // one index per loop.
        string[] fields = Entity2.SplitFields(s);
        this.RootId = StringCodec.ParseLengthPrefix(fields[1]);
        this.MarkHalfway(this.RootId, ao);

        int loopCount = StringCodec.ParseLengthPrefix(fields[2]);
        this.ChildIndices = new int[loopCount];
        StringCodec.ParseLengthPrefix(fields[3]);

        for (int i = 0; i < loopCount; i++)
        {
            this.ChildIndices[i] = StringCodec.ParseLengthPrefix(fields[4 + i]);
        }
    }
}
