/*
 * Represents a frame made of an origin point and two axis vectors, built either from parameter
 * text or directly from coordinate arrays. ResolveState parses three entity numbers from the text
 * on one call. A later call replaces them with ControlPoint and AxisVector objects from the entity
 * table. WriteFrame writes the origin and both axes as their own records, then the frame record
 * listing their ids; ScaledFrame.WriteSummary uses it that way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

internal sealed class CoordinateFrame : Element2
{
    #region Data members

    public ControlPoint origin;
    public AxisVector primaryAxis;
    public AxisVector secondaryAxis;

    /// <summary>
    /// Entity numbers read from the parameter text; -1 marks a field that did not parse as an
    /// integer.
    /// </summary>
    private int originPointer;
    private int primaryPointer;
    private int secondaryPointer;

    #endregion

    #region Constructors

    internal CoordinateFrame( int sequenceNumber, string st, string paramData, Hashtable userData ) : base( sequenceNumber, st, paramData, userData )
    {
        originPointer = -1;
        primaryPointer = -1;
        secondaryPointer = -1;
        ResolveState();
    }

    /// <summary>
    /// Builds the frame without parameter text; a null transPoint leaves secondaryAxis null, which
    /// WriteFrame writes as a zero vector.
    /// </summary>
    internal CoordinateFrame( double[] point, double[] transDir, double[] transPoint )		
    {
        origin = new ControlPoint( point );
        primaryAxis = new AxisVector( transDir );

        if (transPoint != null)
            secondaryAxis = new AxisVector(transPoint);
    }

    #endregion

    #region Internal methods

    internal override void ResolveState() 
    {
        IsValid = false;

        switch (State)
        {
            case ParseState.Pending:										// raw data not processed yet
                string s = ParameterData;

                // Deletes leading characters while the first looked-up marker still occurs, which
                // discards everything up to and including its last occurrence; the second loop
                // then removes every occurrence of the other marker.
                while (s.IndexOf( StringResolver.Lookup(966134208) ) > -1 )
                    s = s.Remove(0 , 1);
                while (s.IndexOf( StringResolver.Lookup(966134232) ) > -1 )
                    s = s.Remove( s.IndexOf( StringResolver.Lookup(966134232) ) , 1);
                
                // Reads the pointers of the instance
                string pointerString = String.Empty;
                
                // The three comma fields hold the origin, primary and secondary numbers in that
                // order; each loses its first character before int.TryParse.
                ValueTextHelper.SplitTopLevelComma(ref s, ref pointerString);
        
                pointerString = pointerString.Trim();
                pointerString = pointerString.Remove(0, 1);
                
                int i;
                bool resw = int.TryParse(pointerString, out i);
                
                if ( resw)
                    originPointer = i;
                else
                    originPointer = -1;

                ValueTextHelper.SplitTopLevelComma(ref s, ref pointerString);
        
                pointerString = pointerString.Trim();
                pointerString = pointerString.Remove(0, 1);
                
                bool ress = int.TryParse(pointerString, out i);
                
                if (ress)
                    primaryPointer = i;
                else
                    primaryPointer = -1;

                ValueTextHelper.SplitTopLevelComma(ref s, ref pointerString);
        
                pointerString = pointerString.Trim();
                pointerString = pointerString.Remove(0, 1);
                
                bool respinrhce = int.TryParse(pointerString, out i);
                
                if ( respinrhce)
                    secondaryPointer = i;
                else
                    secondaryPointer = -1;
                
                IsValid = false;
                State = ParseState.Parsed;
                break;

            // The 'as' casts turn a missing entity, or one of the wrong type, into null.
            case ParseState.Parsed:								// raw data processed (pointers read)
                origin = FindEntity(originPointer, EntityTable) as ControlPoint;
                primaryAxis = FindEntity(primaryPointer, EntityTable) as AxisVector;
                secondaryAxis = FindEntity(secondaryPointer, EntityTable) as AxisVector;

                // Missing axes become zero vectors, so after these two checks only a missing
                // origin can keep the frame from resolving.
                if ( primaryAxis == null )
                {
                    double[] dato = new double[3] {0.0, 0.0, 0.0};
                    primaryAxis = new AxisVector( dato );
                }

                if ( secondaryAxis == null )
                {
                    double[] dato = new double[3] {0.0, 0.0, 0.0};
                    secondaryAxis = new AxisVector( dato );
                }

                if ( origin != null && primaryAxis != null && secondaryAxis != null )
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

    /// <summary>
    /// Needs origin and primaryAxis set. Records are written in the order origin, primary axis,
    /// secondary axis; the frame's own id, taken from BeginRecord after them, is returned.
    /// </summary>
    internal int WriteFrame()
    {
        double[] v = origin.GetCoordinates();
        double[] d = primaryAxis.Components;
        int originId = ControlPoint.WriteCoordinates(v);

        int primaryId = 0;
        WritePoint( d, ref primaryId);
        
        int secondaryId = 0;
        // A zero vector stands in for a null secondaryAxis, so the frame record always lists three
        // ids.
        double[] c = new double[3];
        if ( secondaryAxis != null )
            c = secondaryAxis.Components;
        
        WritePoint( c, ref secondaryId );

        string record = String.Empty;
        int id = ModelExporter.BeginRecord(StringResolver.Lookup(966216881), ref record);
        
        List<int> an = new List<int>();
        an.Add(originId);
        an.Add(primaryId);
        an.Add(secondaryId);
        
        string intToString = string.Empty;
        ValueTextHelper.AppendPrefixedIntList(an, ref intToString);
        
        intToString = intToString.Remove(0, 1);
        intToString = intToString.Remove(intToString.Length - 1, 1);

        record += intToString;
        record += ValueTextHelper.DefaultText;

        ModelExporter.GetOutput().WriteLine(record);

        return id;
    }

    /// <summary>
    /// Writes one point record from the first three entries of coordinates and hands its new id
    /// back through i; an array shorter than three throws IndexOutOfRangeException.
    /// </summary>
    private void WritePoint(double[] coordinates, ref int i)
    {
        double x = coordinates[0];
        double y = coordinates[1];
        double z = coordinates[2];
        
        i = ModelExporter.NextId();
        
        // Each coordinate is formatted with the invariant culture, so the decimal separator does
        // not depend on the machine's locale.
        string line = string.Format(StringResolver.Lookup(966216984), i, x.ToString( StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat ), y.ToString( StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat ), z.ToString( StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat ) );
        
        ModelExporter.GetOutput().WriteLine(line);
    }

    #endregion
}
