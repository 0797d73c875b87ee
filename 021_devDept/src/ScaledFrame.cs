/*
 * Pairs a CoordinateFrame with a scale value. ResolveState parses a frame number and the scale
 * from the parameter text, then looks the frame up in the entity table on a later call.
 * WriteSummary writes the frame's records and a record of its own that refers to them;
 * ConnectedPair.WriteReport reaches a ScaledFrame through this method.
 */
using System;
using System.Collections;
using System.Globalization;
using devDept.Geometry;

internal sealed class ScaledFrame : Element2
{
    internal double scale;
    internal CoordinateFrame parameters;
    private int framePointer = -1;

    internal ScaledFrame( int sequenceNumber, string st, string paramData, Hashtable userData ) : base( sequenceNumber, st, paramData, userData )
    {
        framePointer = -1;
        scale = 0;
        parameters = null;
        ResolveState();
    }

    internal ScaledFrame( CoordinateFrame line, double length )  : base()
    {
        parameters = line;
        scale = length;
    }

    /// <summary>
    /// A null middlePoint gives the new frame no secondary axis, which CoordinateFrame.WriteFrame
    /// writes as zeros.
    /// </summary>
    public ScaledFrame( double[] startPoint, double[] endPoint, double[] middlePoint, double length )
    {
        parameters = new CoordinateFrame( startPoint, endPoint, middlePoint );
        scale = length;
    }

    internal override void ResolveState()
    {
        IsValid = false;

        switch (State)
        {
            case ParseState.Pending:
                string s = ParameterData;
                // Uses the same marker stripping as CoordinateFrame: text up to the last
                // occurrence of the first marker goes, and every occurrence of the second marker
                // is removed.
                while (s.IndexOf(StringResolver.Lookup(966134208)) > -1)
                    s = s.Remove(0, 1);
                while (s.IndexOf(StringResolver.Lookup(966134232)) > -1)
                    s = s.Remove(s.IndexOf(StringResolver.Lookup(966134232)), 1);
                
                string lengthString = String.Empty;
                ValueTextHelper.SplitTopLevelComma(ref s, ref lengthString);
                
                // The first field loses its first character and parses as the frame number; the
                // second is parsed whole as a double, with no character dropped.
                lengthString = lengthString.Trim();
                lengthString = lengthString.Remove(0, 1);
                
                int i;
                bool resss = int.TryParse(lengthString, out i);
                if ( resss)
                    framePointer = i;
                else
                    framePointer = -1;

                string flengthString = String.Empty;
                ValueTextHelper.SplitTopLevelComma(ref s, ref flengthString);
                
                flengthString = flengthString.Trim();
                scale = Utility.DoubleParse(flengthString);
            
                IsValid = false;
                State = ParseState.Parsed;
                break;
            case ParseState.Parsed:
                // A missing entity, or one that is not a CoordinateFrame, leaves the state Parsed
                // for a later retry.
                parameters = FindEntity(framePointer, EntityTable) as CoordinateFrame;
                
                if( parameters != null)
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

    internal int WriteSummary()
    {
        int id = 0;
        if( this != null)
        {
            string record = String.Empty;
            // This record's id is reserved before the frame's records are written, though its line
            // is written after them; parameters must already be resolved here.
            id = ModelExporter.BeginRecord(StringResolver.Lookup(966215122), ref record);

            int num2 = this.parameters.WriteFrame();

            string str2 = string.Format(StringResolver.Lookup(966217541), num2, this.scale.ToString(StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat));

            record += str2;
            ModelExporter.GetOutput().WriteLine(record);
        }
        return id;
    }
}
