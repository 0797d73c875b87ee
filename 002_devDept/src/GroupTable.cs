/*
 * Writes facet data as a chain of positioned records and keeps, for each group of split polylines,
 * the stream position of that group's index record. Resolve advances a shared write position:
 * first the polygon list, then the triangle items, then each polyline group. Every written item is
 * added to Children. WriteParameters turns the resulting Ids and Flags into a field record, and
 * ReadParameters rebuilds the same arrays from that text. WriteParameters therefore needs Ids to
 * be filled first, by Resolve or by ReadParameters.
 */
using System;
using System.Collections.Generic;

internal sealed class GroupTable : ElementBase2
{
    /// <summary>
    /// There is one entry per split-facet group: the position where that group's Polylines record
    /// starts. Flags runs parallel, and Resolve sets every flag to true.
    /// </summary>
    public int[] Ids;
    public bool[] Flags;
    private PolygonListItem polylists;
    private TrianglesItem facetItems;
    private Polyline[][] splittedFacets;

    /// <summary>
    /// Hands the stored ids straight to the base; the polygon list, facet items and split facets
    /// are left unset.
    /// </summary>
    public GroupTable(int quadId, int flatId, int normalsId, int materialId, bool hasBorder, bool inverted, int borderId) :
       base(quadId, flatId, normalsId, materialId, hasBorder, inverted, borderId)
    { }

    public GroupTable(PolygonListItem facetPolygons, TrianglesItem facetItems, Polyline[][] splittedFacets,
       bool hasBorder, String name, System.Drawing.Color color) :
       base(StringTable.GetString(-908591550), hasBorder, name, color)
    {
        this.polylists = facetPolygons;
        this.EntityType = 186;
        this.EntityLabel = StringTable.GetString(-908670876);
        this.facetItems = facetItems;
        this.splittedFacets = splittedFacets;
    }

    public override void Resolve(ref int pos, String id)
    {
        base.Resolve(ref pos, id);
        // Taken before the polygon list is written, so the triangle items' base offset points at
        // the start of these buffers.
        int buffersStartPos = pos;
        polylists.WritePosition(ref pos);
        polylists.Write(StringTable.GetString(-908592854));
        Children.Add(polylists);

        // The base offset has to be set before WriteBody so the body is written relative to it.
        facetItems.SetBaseOffset(buffersStartPos);
        facetItems.WriteBody(ref pos, id);
        // Taken after the triangle body but before its position record; every polyline in every
        // group uses this as its base offset.
        int itemsStartPos = pos;
        facetItems.WritePosition(ref pos);
        facetItems.Write(StringTable.GetString(-908592854));
        Children.Add(facetItems);

        Ids = new int[splittedFacets.Length];
        Flags = new bool[splittedFacets.Length];
        for (int i = 0; i < splittedFacets.Length; i++)
        {
            Ids[i] = Write(splittedFacets[i], ref pos, itemsStartPos);
            Flags[i] = true;
        }
    }

    /// <summary>
    /// For each polyline, this writes the body and then its position record, and remembers where
    /// that record sat. It then writes a Polylines record listing those positions and the inverted
    /// flags, and returns where that record begins.
    /// </summary>
    private int Write(Polyline[] items, ref int pos, int buffersStartPos)
    {
        int count = items.Length;
        Polyline item;
        int[] positions = new int[count];
        bool[] inverted = new bool[count];
        for (int i = 0; i < count; i++)
        {
            item = items[i];
            item.baseOffset = buffersStartPos;
            inverted[i] = item.Inverted;
            item.WriteBody(ref pos, elementName);
            positions[i] = pos;
            item.WritePosition(ref pos);
            item.Write(StringTable.GetString(-908592854));
            Children.Add(item);
        }
        Polylines polyline = new Polylines(positions, inverted, elementName);
        int coords = pos;
        polyline.WritePosition(ref pos);
        polyline.Write(StringTable.GetString(-908592854));
        Children.Add(polyline);

        return coords;
    }

    public override void WriteParameters(Dictionary<String, int> shaders)
    {
        base.WriteParameters(shaders);

        // At least one id is needed, because the first pair is written unconditionally.
        WriteValue(Ids[0], ',');
        WriteValue(Convert.ToByte(Flags[0]), ',');
        // Count excludes the first group; with 3 ids it is 2, and ReadParameters rebuilds 3.
        WriteValue(Ids.Length - 1, Ids.Length > 1 ? ',' : ';');
        int len = Ids.Length;
        // The last pair is written after the loop so it can carry ';'. With a single id, the count
        // 0 ends the record.
        for (int i = 1; i < len - 1; i++)
        {
            WriteValue(Ids[i], ',');
            WriteValue(Convert.ToByte(Flags[i]), ',');
        }
        if (len > 1)
        {
            WriteValue(Ids[len - 1], ',');
            WriteValue(Convert.ToByte(Flags[len - 1]), ';');
        }
    }

    public override void ReadParameters(String text, List<ElementBase2> d)
    {
        int cnt, count, i;
        // The fields used here start at index 1: first id, first flag, extra-group count, then
        // id/flag pairs. For example, fields 7,1,2,9,0,11,1 rebuild ids [7,9,11] with flags
        // [true,false,true].
        String[] text0 = ElementBase2.SplitFields(text);
        i = SerialHelper.ParseLeadingInt(text0[1]);
        // A flag is true only when its field parses to exactly 1.
        bool y = SerialHelper.ParseLeadingInt(text0[2]) == 1;
        count = SerialHelper.ParseLeadingInt(text0[3]);

        Ids = new int[count + 1];
        Flags = new bool[count + 1];

        Ids[0] = i;
        Flags[0] = y;

        for (cnt = 0; cnt < count; cnt++)
        {
            Ids[cnt + 1] = SerialHelper.ParseLeadingInt(text0[4 + cnt * 2]);
            Flags[cnt + 1] = SerialHelper.ParseLeadingInt(text0[5 + cnt * 2]) == 1;
        }
    }
}
