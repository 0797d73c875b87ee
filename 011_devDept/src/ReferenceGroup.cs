/*
 * Parses a record's text into a list of child ids and a root id, then, on a later call, looks
 * those ids up in a shared entity map and sorts each child it finds into one of seven typed lists
 * by runtime type. Reset is a state machine driven by Kind: an Unparsed record only reads its text
 * and becomes Parsed, a Parsed record resolves references and may become Resolved, and a Resolved
 * record only has Visited set. The constructor creates every list before calling Reset, so the
 * Parsed branch can clear them safely.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal sealed class ReferenceGroup : Element2
{
    /// <summary>
    /// Filled only in the Unparsed branch, in text order; an item whose number does not parse is
    /// stored as 0, because TryParse writes 0 on failure.
    /// </summary>
    internal List<int> ChildIndices;
    internal Element2 Root;
    internal List<GroupEntity> Rules;
    internal List<Attribute2> Gates;
    internal List<TargetReference> Labels;
    internal List<CurveGroup> Tables;
    internal List<PlacementEntity> Queries;
    internal List<ChildNodeGroup> Signals;
    internal List<IndexedSection> Wires;
    /// <summary>
    /// Stays -1 until the Unparsed branch runs, which overwrites it with the parsed number or with
    /// 0.
    /// </summary>
    internal int RootIndex;
    internal ReferenceGroup(int id, string type, string text, Dictionary<int, Element2> entities, ref int position, bool resolve)
        : base(id, type, text, entities, ref position, resolve)
    {
        this.Root = null;
        this.RootIndex = -1;
        this.Labels = new List<TargetReference>();
        this.Gates = new List<Attribute2>();
        this.Rules = new List<GroupEntity>();
        this.Tables = new List<CurveGroup>();
        this.Queries = new List<PlacementEntity>();
        this.Signals = new List<ChildNodeGroup>();
        this.Wires = new List<IndexedSection>();
        this.Reset(entities, resolve);
    }
    internal override void Reset(Dictionary<int, Element2> entities, bool resolve)
    {
        this.Visited = false;
        int index;
        string text, item;
        CurveGroup curveGroup;
        TargetReference targetReference;
        int openIndex, closeIndex;
        GroupEntity groupEntity;
        Attribute2 attribute;
        ParseState2 state = this.Kind;
        switch (state)
        {
            case ParseState2.Unparsed:
                text = this.Text;
                // The first occurrence of each marker is used, and the list is the text strictly
                // between them.
                openIndex = text.IndexOf(StringResources.GetString(923163388));
                closeIndex = text.IndexOf(StringResources.GetString(923163380));
                this.ChildIndices = new List<int>();
                string list = text.Substring(openIndex + 1, closeIndex - openIndex - 1);
                item = string.Empty;
                int value = -1;
                while (list.Length > 0)
                {
                    // The loop ends only when this call has consumed all of list, with each pass
                    // moving the next top-level item into item.
                    StepValueHelper.SplitTopLevelComma(ref list, ref item);
                    item = item.Trim();
                    // The leading character of each trimmed item is dropped, so only the rest is
                    // parsed as the id.
                    item = item.Remove(0, 1);
                    int.TryParse(item, out value);
                    this.ChildIndices.Add(value);
                }
                // Everything through the closing marker is removed, then everything through the
                // first separator after it, leaving only the trimmed root id.
                text = text.Remove(0, closeIndex + 1);
                int separatorIndex = text.IndexOf(StringResources.GetString(923148023));
                text = text.Remove(0, separatorIndex + 1);
                text = text.Trim();
                int.TryParse(text, out this.RootIndex);
                this.Visited = false;
                this.Kind = ParseState2.Parsed;
                break;
            case ParseState2.Parsed:
                targetReference = null;
                curveGroup = null;
                groupEntity = null;
                attribute = null;
                this.Tables.Clear();
                this.Labels.Clear();
                this.Queries.Clear();
                this.Rules.Clear();
                this.Gates.Clear();
                this.Signals.Clear();
                this.Wires.Clear();
                // A child missing from the map matches no type and lands in no list. When a child
                // matches more than one type, the order of the tests decides its list, with
                // CurveGroup tested first.
                for (index = 0; index < this.ChildIndices.Count; index++)
                {
                    curveGroup = (Element2.Find(this.ChildIndices[index], entities)) as CurveGroup;
                    targetReference = (Element2.Find(this.ChildIndices[index], entities)) as TargetReference;
                    attribute = (Element2.Find(this.ChildIndices[index], entities)) as Attribute2;
                    groupEntity = (Element2.Find(this.ChildIndices[index], entities)) as GroupEntity;
                    PlacementEntity placement = (Element2.Find(this.ChildIndices[index], entities)) as PlacementEntity;
                    ChildNodeGroup childGroup = (Element2.Find(this.ChildIndices[index], entities)) as ChildNodeGroup;
                    IndexedSection section = (Element2.Find(this.ChildIndices[index], entities)) as IndexedSection;
                    if (curveGroup != null)
                    {
                        this.Tables.Add(curveGroup);
                    }
                    else if (targetReference != null)
                    {
                        this.Labels.Add((Element2.Find(this.ChildIndices[index], entities)) as TargetReference);
                    }
                    else if (placement != null)
                    {
                        this.Queries.Add((Element2.Find(this.ChildIndices[index], entities)) as PlacementEntity);
                    }
                    else if (groupEntity != null)
                    {
                        this.Rules.Add((Element2.Find(this.ChildIndices[index], entities)) as GroupEntity);
                    }
                    else if (attribute != null)
                    {
                        this.Gates.Add((Element2.Find(this.ChildIndices[index], entities)) as Attribute2);
                    }
                    else if (childGroup != null)
                    {
                        this.Signals.Add((Element2.Find(this.ChildIndices[index], entities)) as ChildNodeGroup);
                    }
                    else if (section != null)
                    {
                        this.Wires.Add((Element2.Find(this.ChildIndices[index], entities)) as IndexedSection);
                    }

                }

                // These variables still hold the lookups of the last child only, so this test
                // depends on whether the final entry in ChildIndices is a TargetReference or
                // CurveGroup.
                if (targetReference != null || curveGroup != null)
                {
                    this.Visited = true;
                    this.Kind = ParseState2.Resolved;
                }

                // Once Kind has been set to Resolved above, it stays Resolved even when this
                // lookup fails, because the test below only returns early and never resets Kind.
                this.Root = Element2.Find(this.RootIndex, entities);
                // An empty child list keeps the record in Parsed even when the root is found, so a
                // later pass runs this branch again and rebuilds the child lists.
                if (this.ChildIndices.Count > 0 && this.Root != null)
                {
                    this.Visited = true;
                    this.Kind = ParseState2.Resolved;
                    return;
                }
                break;
            // A Resolved record keeps its lists as they are, so later passes only set Visited and
            // never run the lookups again.
            case ParseState2.Resolved:
                this.Visited = true;
                break;
        }
        return;
    }
}
