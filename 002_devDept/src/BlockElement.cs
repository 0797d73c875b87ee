/*
 * Reads a block element's parameter record. Fields 1 and 2 are parsed as an int and a double and
 * then discarded. The next six fields are treated as optional references, and each nonzero one is
 * linked to the element list.
 */
using System.Collections.Generic;

internal sealed class BlockElement : ElementBase2
{
    public BlockElement(int index, int parent, int layer, int color, bool visible, bool locked, int flags)
        : base(index, parent, layer, color, visible, locked, flags)
    {
        EntityLabel = StringTable.GetString(-908907981);
    }

    public override void ReadParameters(string text, List<ElementBase2> elements)
    {
        string[] fields = ElementBase2.SplitFields(text);
        SerialHelper.ParseLeadingInt(fields[1]);
        devDept.Geometry.Utility.DoubleParse(fields[2]);
        // This loop covers fields 3 to 8. An empty slot or a value of 0 means no reference, so no
        // link is made for it.
        for (int i = 0; i < 6; i++)
        {
            string field = fields[i + 3];
            if (!string.IsNullOrEmpty(field))
            {
                int reference = SerialHelper.ParseLeadingInt(field);
                if (reference != 0)
                {
                    Link(reference, elements);
                }
            }
        }
    }
}
