/*
 * Holds an ordered list of entity references plus one boolean. It is built either directly or by
 * staged Reset calls: the first call reads the id list and the boolean from Text, and a later call
 * looks each id up in the shared element dictionary. CollectItems turns each reference into a
 * GeometryEntry chosen by the target's type. The static WriteSummary writes each entry's dimension
 * record and then one record listing their ids.
 */
using System;
using System.Collections.Generic;

#nullable disable
internal sealed class ItemGroup : Element2
{
    private List<int> itemIds;
    private bool isMarked;
    public IList<EntityReference> items;

    internal ItemGroup(
      int a,
      string b,
      string c,
      Dictionary<int, Element2> d,
      ref int e,
      bool f)
      : base(a, b, c, d, ref e, f)
    {
        this.itemIds = (List<int>) null;
        this.items = (IList<EntityReference>) null;
        this.isMarked = false;
        this.Reset(d, f);
    }

    public ItemGroup(IList<EntityReference> a, bool b)
    {
        this.items = a;
        this.isMarked = b;
    }

    internal void CollectItems(ref List<GeometryEntry> a)
    {
        foreach (EntityReference reference in this.items)
        {
            GeometryEntry entry = this.CreateEntry(reference);
            a.Add(entry);
        }
    }

    /// <summary>
    /// CurveRecord and SpectralSeries targets become the entry's source, and an ArrayCell becomes
    /// its Target with kind 8. Any other target type, or a null Target, leaves a bare
    /// GeometryEntry.
    /// </summary>
    private GeometryEntry CreateEntry(EntityReference a)
    {
        GeometryEntry entry = new GeometryEntry();
        Element2 target = a.Target;
        switch (target)
        {
            case CurveRecord _:
            case SpectralSeries _:
                entry.SetSource(target);
                break;
            case ArrayCell _:
                ArrayCell cell = target as ArrayCell;
                entry.Target = cell;
                entry.SetKind((EdgeKind3) 8);
                break;
        }
        return entry;
    }

    internal override void Reset(
      Dictionary<int, Element2> a,
      bool b)
    {
        this.Visited = false;
        switch (this.Kind)
        {
            case ParseState2.Unparsed:
                string recordText = this.Text;
                // The id list is the text between the first opening marker and the first closing
                // marker. The loop splits it at commas, drops each field's leading character and
                // adds -1 for any field that is not an integer, so the list text '#3,#5' gives ids
                // 3 and 5.
                int startIndex1 = recordText.IndexOf(StringResources.GetString(923163388));
                int closeIndex = recordText.IndexOf(StringResources.GetString(923163380));
                this.itemIds = new List<int>();
                string str1 = recordText.Substring(startIndex1 + 1, closeIndex - startIndex1 - 1);
                string txa = string.Empty;
                int result1 = -1;
                for (; str1.Length > 0; this.itemIds.Add(int.TryParse(txa, out result1) ? result1 : -1))
                {
                    StepValueHelper.SplitTopLevelComma(ref str1, ref txa);
                    txa = txa.Trim();
                    txa = txa.Remove(0, 1);
                }
                // The boolean comes from the text after the closing marker. Everything up to a
                // separator string is dropped, and the next comma field is trimmed and compared
                // with a fixed resource string. If the separator is absent, IndexOf's -1 plus 1
                // removes nothing.
                string afterList = recordText.Remove(0, closeIndex + 1);
                string afterSeparator = afterList.Remove(0, afterList.IndexOf(StringResources.GetString(923167762)) + 1);
                string str2 = afterSeparator.Trim();
                string txa1 = txa;
                StepValueHelper.SplitTopLevelComma(ref str2, ref txa1);
                string str3 = txa1.Trim();
                this.isMarked = str3 == StringResources.GetString(923167562);
                this.Visited = false;
                this.Kind = ParseState2.Parsed;
                break;
            case ParseState2.Parsed:
                // Builds a fresh list on every Parsed-stage call. Each id adds one slot in order,
                // and a failed or mistyped lookup adds null. The record resolves whenever the id
                // list is non-empty; an empty list keeps it Parsed.
                this.items = (IList<EntityReference>) new List<EntityReference>();
                for (int index = 0; index < this.itemIds.Count; ++index)
                {
                    int key = this.itemIds[index];
                    EntityReference found = Element2.Find(key, a) as EntityReference;
                    this.items.Add(found);
                }
                if (this.items.Count <= 0)
                    break;
                this.Visited = true;
                this.Kind = ParseState2.Resolved;
                break;
            case ParseState2.Resolved:
                this.Visited = true;
                break;
        }
    }

    /// <summary>
    /// Writes the dimension record of every entry first and collects their ids in input order. It
    /// then writes the summary entity listing those ids followed by two fixed suffixes, and returns
    /// the summary's own id.
    /// </summary>
    internal static int WriteSummary(List<GeometryEntry> a, StepExporter b)
    {
        List<int> intList = new List<int>();
        int entryId = -1;
        foreach (GeometryEntry entry in a)
        {
            entryId = entry.WriteDimension(b);
            intList.Add(entryId);
        }
        string txa1 = string.Empty;
        int summaryId = b.WriteEntity(StringResources.GetString(923166674), ref txa1);
        string txa2 = string.Empty;
        StepValueHelper.AppendEntityReferences(intList, ref txa2);
        string txa3 = txa1 + txa2 + StringResources.GetString(923166648);
        b.GetWriter().WriteLine(txa3 + StringResources.GetString(923167892));
        return summaryId;
    }
}
