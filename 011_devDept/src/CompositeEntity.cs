/// <summary>
/// Keeps five-number items paired with sub-entities and carries them through preparation, writing
/// and reading. Prepare numbers each sub-entity from a shared counter, storing the counter value in
/// the matching item's Slot0 before that part claims its own number, then renames the part and
/// adopts it as a child. WriteFlagEntry and ProcessChildren share one text layout (a count, then
/// five slots per item), so they must change together.
/// </summary>
internal sealed class CompositeEntity : Entity2
{
    public SlotQuintet[] Items;
    private Entity2[] parts;

    /// <summary>
    /// Prepare reads Items at each part's index, so items needs at least as many entries as parts.
    /// </summary>
    public CompositeEntity(SlotQuintet[] items, Entity2[] parts, string layer) : base("STITCHES", false, layer, System.Drawing.Color.Black) { // "Super" constructor
        Items = items;
        this.parts = parts;
        isFlagged = 504; // real index
        label = "STITCH"; // virtual index
    }

    public CompositeEntity(int id, int tag) : base(id, 0, 0, 0, false, true, tag) {
    }

    public void SetAllCoordinates(int value) {
        for (int i = 0; i < Items.Length; i++) {
            Items[i].Slot1 = value;
            Items[i].Slot3 = value;
        }
    }

    public override void Prepare(ref int number, string layer) {
        for (int i = 0; i < parts.Length; i++) {
            Entity2 part = parts[i];
            part.Prepare(ref number, layer);
            // Slot0 takes the counter after the part's own Prepare but before AssignNumber
            // receives it, so these two calls cannot be swapped.
            Items[i].Slot0 = number;
            part.AssignNumber(ref number);
            part.SetName("POLYLINE");
            children.Add(part);
        }
    }

    public override void WriteFlagEntry(System.Collections.Generic.Dictionary<System.String, System.Int32> indices) {
        base.WriteFlagEntry(indices);
        int len = Items.Length;
        AppendNumber(len, ',');

        int i;
        for (i = 0; i < len - 1; i++) {
            SlotQuintet value = Items[i];
            AppendNumber(value.Slot0, ',');
            AppendNumber(value.Slot1, ',');
            AppendNumber(value.Slot2, ',');
            AppendNumber(value.Slot3, ',');
            AppendNumber(value.Slot4, ',');
        }
        // Items must hold at least one entry, since index len - 1 is read unconditionally; only
        // this last item ends with ';' instead of ','.
        SlotQuintet value1 = Items[len - 1];
        AppendNumber(value1.Slot0, ',');
        AppendNumber(value1.Slot1, ',');
        AppendNumber(value1.Slot2, ',');
        AppendNumber(value1.Slot3, ',');
        AppendNumber(value1.Slot4, ';');
    }

    public override void ProcessChildren(string line, System.Collections.Generic.List<Entity2> entities) {
        string[] str = Entity2.SplitFields(line);

        // Field 1 holds the count and item i takes fields 2 + 5i to 6 + 5i, so with two items the
        // second item spans fields 7 to 11.
        int len = StringCodec.ParseLengthPrefix(str[1]);
        Items = new SlotQuintet[len];
        for (int i = 0; i < len; i++) {
            Items[i].Slot0 = StringCodec.ParseLengthPrefix(str[2 + (i * 5)]);
            MarkHalfway(Items[i].Slot0, entities);
            Items[i].Slot1 = StringCodec.ParseLengthPrefix(str[3 + (i * 5)]);
            Items[i].Slot2 = StringCodec.ParseLengthPrefix(str[4 + (i * 5)]);
            Items[i].Slot3 = StringCodec.ParseLengthPrefix(str[5 + (i * 5)]);
            Items[i].Slot4 = StringCodec.ParseLengthPrefix(str[6 + (i * 5)]);
        }
    }
}
