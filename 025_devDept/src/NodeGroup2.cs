/*
 * Groups parsed records under a shared tag and label. One constructor starts from a parsed
 * function call and stores child indices; ClearDirty later turns them into record references
 * through the handle map and stamps each found child with the group's tag. The other constructor
 * sorts a given list by type into Children, Ranges and Details. ClearDirty is a state machine,
 * Created to Parsed to Resolved, that moves at most one step per call. A sequentially laid-out
 * header class with a size, a word array, a tag and an entry array follows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class NodeGroup2 :
    ParsedRecord
{
    #region constructors

    internal NodeGroup2(FunctionCall data, System.Collections.Generic.Dictionary<int, ParsedRecord> handles, ref int groupCodeOffset, bool checkOwner) : base(data.Index, data.Name, string.Empty, handles, ref groupCodeOffset, checkOwner)
    {
        // Arguments 0 and 1 become tag and label; ChildIndices gets a fresh list before integer
        // group 0 is read into it by reference.
        this.Tag = data.GetArgument(0);
        this.Label = data.GetArgument(1);
        this.ChildIndices = new System.Collections.Generic.List<int>();
        data.GetIntGroup(0, ref this.ChildIndices);

        // Runs one state step at once, so a record that starts in Created leaves the constructor
        // as Parsed.
        this.ClearDirty(handles, checkOwner);
    }

    public NodeGroup2(System.Collections.Generic.List<ParsedRecord> vertices, string tag, string label)
    {
        this.Children = new System.Collections.Generic.List<ParsedRecord>();
        this.Ranges = new System.Collections.Generic.List<ParsedRecord>();
        this.Details = new System.Collections.Generic.List<ParsedRecord>();

        // Tag and Label are set only when at least one item matches a known type. Ten types go to
        // Children, RangeNode to Ranges, and ModelNode and DetailLeaf to Details. Any other record
        // is skipped, and an item that matches more than one test lands in the list of the first
        // one.
        foreach (ParsedRecord item in vertices)
        {
            
            if (item is CurveDimension point2D)
            {
                 this.Tag = tag;
                 this.Label = label;
                this.Children.Add(point2D);
            }
            else if (item is Cell point3D){ 
                this.Tag = tag;
                this.Label = label;
                this.Children.Add(point3D);}
            
            else if (item is LeafNodeC polyline3D) {
                this.Tag = tag;
                this.Label = label;
                this.Children.Add(polyline3D);
            }
            else if (item is LeafNodeD insert) {
                this.Tag = tag;
                this.Label = label;
                this.Children.Add(insert);
            }
            else if (item is LeafNodeE mtext){ 
                this.Tag = tag;
                this.Label = label;
                this.Children.Add(mtext); }
            else if (item is AngleDimension leader){ 
                this.Tag = tag;
                this.Label = label;
                this.Children.Add(leader); }
            else if (item is PlaneRecord leader2) {
                this.Tag = tag;
                this.Label = label;
                this.Children.Add(leader2);
            }
            else if (item is BlockDimension spline) {
                this.Tag = tag;
                this.Label = label;
                this.Children.Add(spline);
            }
            else if (item is DimensionEntry polyline2D){ 
                this.Tag = tag;
                this.Label = label;
                this.Children.Add(polyline2D); }
            else if (item is LeafNodeJ lwPolyline){ 
                this.Tag = tag;
                this.Label = label;
                this.Children.Add(lwPolyline); }
            else if (item is RangeNode line) {
                this.Tag = tag;
                this.Label = label;
                this.Ranges.Add(line);
            }
            else if (item is ModelNode dimension){ 
                this.Tag = tag;
                this.Label = label;
                this.Details.Add(dimension); }
            else if (item is DetailLeaf tolerance){ 
                this.Tag = tag;
                this.Label = label;
                this.Details.Add(tolerance); }
            else
                continue;
             
        }
    }

    #endregion

    internal override void ClearDirty(System.Collections.Generic.Dictionary<int, ParsedRecord> hhandles, bool checkOwner)
    {
        // Cleared first; only the Parsed and Resolved branches can set it again.
        this.IsDirty = false;

        switch (this.Kind)
        {
            case ParseState.Created:
                this.IsDirty = false;
                this.Kind = ParseState.Parsed;
                break;
            case ParseState.Parsed:
                // Children is rebuilt from scratch on each pass, so repeated calls do not
                // duplicate entries; indices that FindByIndex returns null for are skipped.
                this.Children = new List<ParsedRecord>();

                foreach (int handle in this.ChildIndices)
                {
                    ParsedRecord point = FindByIndex(handle, hhandles);
                    if (point != null)
                    {
                        this.Children.Add(point);
                        // Each resolved child takes the group's tag, overwriting its own.
                        point.Tag = this.Tag;

                        this.IsDirty = true;
                        // One resolved child is enough; for indices {5, 9} where only 5 is found,
                        // the group still reaches Resolved with one child.
                        this.Kind = ParseState.Resolved;
                    }
                }
                break;
            case ParseState.Resolved:
                // Once resolved, further calls only report dirty and do not resolve again.
                this.IsDirty = true;
                break;
        }
    }
    internal System.Collections.Generic.List<ParsedRecord> Children;
    /// <summary>
    /// Handles read from the function call; only the internal constructor fills this list.
    /// </summary>
    internal System.Collections.Generic.List<int> ChildIndices;
    internal string Label;
    internal System.Collections.Generic.List<ParsedRecord> Ranges;
    internal System.Collections.Generic.List<ParsedRecord> Details;
}

/// <summary>
/// Sequential layout keeps the fields in declaration order when the class is marshalled.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
internal sealed class PackedEntryHeader
{
    #region private fields

    public ushort HeaderSize;

    public ulong[] Words;
    public ushort Tag;
    public EntryRecord2[] Entries;

    #endregion
}
