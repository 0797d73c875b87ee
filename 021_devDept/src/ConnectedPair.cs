/*
 * Links two entities of a parsed model: the parameter text yields a 'from' and a 'to' entity
 * number, ResolveState later swaps those numbers for Element2 objects from the shared entity
 * table, and WriteReport writes the 'from' entity's records followed by two records of its own.
 * Resolution is staged. One ResolveState call parses, and a later call, made once the referenced
 * entities are in the table, resolves. Only after that second step are fromNode and toNode set.
 */
using System;
using System.Collections;
using System.IO;

internal sealed class ConnectedPair : Element2
{
    #region Private data members

    int fromPointer = -1;

    int toPointer = -1;

    #endregion

    #region Public members

    internal Element2 fromNode;

    internal Element2 toNode;

    #endregion

    #region Constructor

    /// <summary>
    /// Runs one ResolveState step straight away; turning the parsed numbers into objects takes a
    /// further call.
    /// </summary>
    internal ConnectedPair( int sequenceNumber, string st, string paramData, Hashtable userData ) : base( sequenceNumber, st, paramData, userData )
    {
        toPointer = -1;
        fromPointer = -1;
        fromNode = null;
        toNode = null;
        ResolveState();
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// Clears IsValid first, so it ends true only when the state ends up Resolved.
    /// </summary>
    internal override void ResolveState() 
    {
        IsValid = false;

        switch ( State)
        {
            case ParseState.Pending:
                string s = ParameterData;
                int i;

                int start = s.IndexOf( StringResolver.Lookup(966134208) );
                int end = s.IndexOf( StringResolver.Lookup(966134232) );
                string list = s.Substring(start + 1, end - start - 1);

                string vr = String.Empty;
                i = -1;
                // Each entry split from the list is trimmed, loses its first character and
                // overwrites fromPointer, so only the last entry counts: entries 'a3, a7' leave
                // fromPointer at 7, and a last entry that fails to parse leaves -1.
                while (list.Length > 0)
                {
                    ValueTextHelper.SplitTopLevelComma(ref list, ref vr);

                    vr = vr.Trim();
                    vr = vr.Remove(0, 1);
                    bool resr = int.TryParse(vr, out i);

                    if ( resr)
                        fromPointer = i;
                    else
                        fromPointer = -1;
                }

                // Cuts the text through the list's closing marker and then through the next
                // separator marker; the first field left holds the 'to' number, which is parsed
                // the same way.
                s = s.Remove(0, end + 1);
                int separator = s.IndexOf( StringResolver.Lookup(966162395) );
                s = s.Remove(0, separator + 1);
                s = s.Trim();

                string vs = String.Empty;
                ValueTextHelper.SplitTopLevelComma(ref s, ref vs);
                
                vs = vs.Trim();
                vs = vs.Remove(0, 1);
                bool ress = int.TryParse(vs, out i);
                
                if ( ress)
                    toPointer = i;
                else
                    toPointer = -1;

                IsValid = false;
                State = ParseState.Parsed;
                break;
            
            // If either lookup returns null, the state stays Parsed and a later call retries both
            // lookups.
            case ParseState.Parsed:
                fromNode = FindEntity( fromPointer, EntityTable);
                toNode = FindEntity(toPointer, EntityTable);

                if ( toNode != null && fromNode != null )
                {
                    IsValid = true;
                    State = ParseState.Resolved;
                }
                break;
            
            case ParseState.Resolved:
                IsValid = true;
                break;
        }
    }

    internal int WriteReport()
    {
        int nodeId = -1;

        // The first matching type in this chain picks the writer; nodeId stays -1 when fromNode is
        // null or matches none of them. The 'from' entity's records are written before the two
        // records below, and toNode is not written at all.
        if ( this.fromNode is RunSegmentParser )
            nodeId = ( (RunSegmentParser)this.fromNode ).PrintReport();
        else if (this.fromNode is NurbsSurfaceSection)
            nodeId = ( (NurbsSurfaceSection)this.fromNode ).Write();
        else if (this.fromNode is ImportedCurve)
            nodeId = ((ImportedCurve)this.fromNode).Save();
        else if (this.fromNode is ReferenceEntry2)
            nodeId = ((ReferenceEntry2)this.fromNode).WriteSummary();
        else if (this.fromNode is BoundaryRecord)
            nodeId = ( (BoundaryRecord)this.fromNode ).Write();
        else if (this.fromNode is ShapeRecord)
            nodeId = ((ShapeRecord)this.fromNode).WriteRecord();
        else if (this.fromNode is CoordinateRecord2)
            nodeId = ( (CoordinateRecord2)this.fromNode ).Report();
        else if ( this.fromNode is TracedValue )
            nodeId = ( (TracedValue)this.fromNode ).ReportValue();
        else if (this.fromNode is ValueTracker)
            nodeId = ((ValueTracker)this.fromNode).Read();
        else if (this.fromNode is ParsedSolidItem)
            nodeId = ((ParsedSolidItem)this.fromNode).PrintSummary();
        else if (this.fromNode is ParsedDimension)
            nodeId = ( (ParsedDimension)this.fromNode ).Write();
        else if ( this.fromNode is Arc2)
            nodeId = ( (Arc2)this.fromNode ).Write();
        else if (this.fromNode is Cylinder)
            nodeId = ((Cylinder)this.fromNode).Write();
        else if (this.fromNode is PlaneEntity)
            nodeId = ((PlaneEntity)this.fromNode).WriteSummary();
        else if (this.fromNode is PairedVectorTask)
            nodeId = ( (PairedVectorTask)this.fromNode ).Execute( false );
        else if (this.fromNode is ScaledFrame)
            nodeId = ( (ScaledFrame)this.fromNode ).WriteSummary();
        else if (this.fromNode is ValueRecord)
            nodeId = ( (ValueRecord)this.fromNode ).WriteRecord();

        string record = String.Empty;
        // The first record carries no extra text; only its id is used, inside the second record.
        int firstId = ModelExporter.BeginRecord( StringResolver.Lookup(966217360), ref record );
        
        StreamWriter writer = ModelExporter.GetOutput();
        writer.WriteLine(record);

        record = String.Empty;
        int secondId = ModelExporter.BeginRecord(StringResolver.Lookup(966217221), ref record);
        
        // The second record's text is formatted from the 'from' entity's id and the first record's
        // id.
        string str2 = string.Format(StringResolver.Lookup(966216187), nodeId, firstId);
        
        record += str2;
        writer.WriteLine(record);

        // Returns the second record's id, not the first record's or the 'from' entity's.
        return secondId;
    }

    #endregion


}
