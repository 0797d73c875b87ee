/*
 * Pairs a target geometry element with a list of referenced elements and writes them out as one
 * record. It is built either from parameter text, where ResolveState parses a target index and a
 * bracketed index list and later looks them up in the shared entries table, or directly from an
 * entity and an element list. ReportList writes the listed elements and the target through their
 * own write methods, collects the returned ids, then writes a record that cites the target id and
 * the id list.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
///   Reference to a geometry together with a list of referenced items
/// </summary>
internal sealed class ReferenceList : Element2
{
    /// <summary>
    /// Entry index of the target; a failed parse leaves 0, because TryParse sets its out value to
    /// 0.
    /// </summary>
    internal int Index;
    internal Element2 Target;
    /// <summary>
    /// Parsed entry numbers, with -1 where a field is not a number; null when the record is built
    /// from an element list.
    /// </summary>
    internal List<int> Indices;
    internal List<Element2> Items;

    internal ReferenceList(int id, string parameters, Hashtable entries) : base(id, StringResolver.Lookup(966208956), parameters, entries)
    {
        Index = -1;
        Target = null;
        Indices = null;
        Items = null;
        ResolveState();
    }

    /// <summary>
    /// Copies the items into a new list and leaves Indices null; BuildIndexList then takes the
    /// elements from Items.
    /// </summary>
    internal ReferenceList(Entity2 entity, List<Element2> items)
    {
        Target = entity.Geometry;
        Items = new List<Element2>();
        foreach (Element2 item in items)
        {
            Items.Add(item);
        }
    }

    internal override void ResolveState()
    {
        IsResolved = false;
        switch (State)
        {
            case ParseState.Initial:
                string text = Parameters;
                string item = string.Empty;
                ValueTextHelper.SplitTopLevelComma(ref text, ref item);
                item = item.Trim();
                item = item.Remove(0, 1);
                int index;
                int.TryParse(item, out index);
                Index = index;

                // The list is the text between the first occurrences of the two delimiter texts;
                // both must be present with the second after the first, or Substring throws.
                int open = text.IndexOf(StringResolver.Lookup(966134208));
                int close = text.IndexOf(StringResolver.Lookup(966134232));
                Indices = new List<int>();
                string list = text.Substring(open + 1, close - open - 1);
                string entry = string.Empty;
                int value = -1;
                // Fields are split off until nothing is left; each loses its first character
                // before parsing, and a failed parse adds -1 so positions stay aligned with the
                // text, e.g. three fields where the middle one is not a number give 12, -1, 7
                // style lists.
                while (list.Length > 0)
                {
                    ValueTextHelper.SplitTopLevelComma(ref list, ref entry);
                    entry = entry.Trim();
                    entry = entry.Remove(0, 1);
                    int parsed;
                    if (int.TryParse(entry, out value))
                        parsed = value;
                    else
                        parsed = -1;
                    Indices.Add(parsed);
                }
                IsResolved = false;
                State = ParseState.Parsed;
                return;
            case ParseState.Parsed:
                // Items is rebuilt with one entry per index, in order, adding each lookup result
                // whether or not an element was found.
                Target = FindElement(Index, Entries);
                Items = new List<Element2>();
                for (int i = 0; i < Indices.Count; i++)
                {
                    Element2 element = FindElement(Indices[i], Entries);
                    Items.Add(element);
                    // Items is never null here, so the record becomes Linked once Target is found
                    // and at least one index exists; with an empty index list it stays Parsed.
                    if (Target != null && Items != null)
                    {
                        IsResolved = true;
                        State = ParseState.Linked;
                    }
                }
                return;
            case ParseState.Linked:
                IsResolved = true;
                return;
            default:
                return;
        }
    }

    /// <summary>
    /// BuildIndexList runs first, so the listed elements are written before the target; targetId
    /// stays -1 when the target is none of the checked types.
    /// </summary>
    internal int ReportList()
    {
        int targetId = -1;
        string line = string.Empty;
        string itemsText = string.Empty;
        BuildIndexList(ref itemsText);

        if (Target is RunSegmentParser)
            targetId = ((RunSegmentParser)Target).PrintReport();
        else if (Target is ImportedCurve)
            targetId = ((ImportedCurve)Target).Save();
        else if (Target is GroupLoader)
            targetId = ((GroupLoader)Target).Print();
        else if (Target is ParsedSolidItem)
            targetId = ((ParsedSolidItem)Target).PrintSummary();
        else if (Target is PairedVectorTask)
            targetId = ((PairedVectorTask)Target).Execute(false);
        else if (Target is Arc2)
            targetId = ((Arc2)Target).Write();
        else if (Target is Cylinder)
            targetId = ((Cylinder)Target).Write();
        else if (Target is PlaneEntity)
            targetId = ((PlaneEntity)Target).WriteSummary();
        else if (Target is ParsedDimension)
            targetId = ((ParsedDimension)Target).Write();

        // The record line gets the target id and the id text through the looked-up format, and the
        // record's own id is returned to the caller.
        int id = ModelExporter.BeginRecord(StringResolver.Lookup(966217060), ref line);
        string values = string.Format(StringResolver.Lookup(966217033), targetId, itemsText);
        line += values;
        ModelExporter.GetOutput().WriteLine(line);
        return id;
    }

    private void BuildIndexList(ref string text)
    {
        List<int> ids = new List<int>();
        // With Indices null the count comes from Items, which the constructor taking an entity
        // relies on.
        int count = Indices != null ? Indices.Count : Items.Count;
        for (int i = 0; i < count; i++)
        {
            // Elements are looked up again from Indices when present, otherwise taken from Items;
            // types not listed are left out, so ids can be shorter than the source list.
            Element2 element = Indices != null ? FindElement(Indices[i], Entries) : Items[i];

            // The first matching type wins, so the order of these checks matters if one listed
            // type derives from another.
            if (element is RunSegmentParser)
                ids.Add(((RunSegmentParser)element).PrintReport());
            else if (element is NurbsSurfaceSection)
                ids.Add(((NurbsSurfaceSection)element).Write());
            else if (element is ImportedCurve)
                ids.Add(((ImportedCurve)element).Save());
            else if (element is ReferenceEntry2)
                ids.Add(((ReferenceEntry2)element).WriteSummary());
            else if (element is BoundaryRecord)
                ids.Add(((BoundaryRecord)element).Write());
            else if (element is ShapeRecord)
                ids.Add(((ShapeRecord)element).WriteRecord());
            else if (element is CoordinateRecord2)
                ids.Add(((CoordinateRecord2)element).Report());
            else if (element is TracedValue)
                ids.Add(((TracedValue)element).ReportValue());
            else if (element is ValueTracker)
                ids.Add(((ValueTracker)element).Read());
            else if (element is ParsedSolidItem)
                ids.Add(((ParsedSolidItem)element).PrintSummary());
            else if (element is ParsedDimension)
                ids.Add(((ParsedDimension)element).Write());
            else if (element is Arc2)
                ids.Add(((Arc2)element).Write());
            else if (element is Cylinder)
                ids.Add(((Cylinder)element).Write());
            else if (element is PlaneEntity)
                ids.Add(((PlaneEntity)element).WriteSummary());
            else if (element is PairedVectorTask)
                ids.Add(((PairedVectorTask)element).Execute(false));
            else if (element is ScaledFrame)
                ids.Add(((ScaledFrame)element).WriteSummary());
            else if (element is ValueRecord)
                ids.Add(((ValueRecord)element).WriteRecord());
            else if (element is ParsedReference)
                ids.Add(((ParsedReference)element).LogIndexResolution());
        }

        string idsText = string.Empty;
        // The collected ids are appended through the list helper to whatever text the caller
        // passed in.
        ValueTextHelper.AppendPrefixedIntList(ids, ref idsText);
        text = text + idsText;
    }
}
