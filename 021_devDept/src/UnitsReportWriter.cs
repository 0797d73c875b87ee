/*
 * Writes the unit context records for an export and the records that cite that context. Each
 * record writer first calls WriteUnitsHeader, which writes the angle, length and uncertainty
 * records and a context record that cites them, then returns the context id; the writer then
 * builds its own line with that id appended. Ids come from ModelExporter.BeginRecord, and records
 * are written in an order where each id is written before a later line cites it. Both header
 * overloads return 0 without writing anything when there is no output stream.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using devDept.Geometry;

/// <summary>
///   Writes records that refer to the units context of the model
/// </summary>
internal sealed class UnitsReportWriter
{
    public UnitsReportWriter()
    {
    }

    /// <summary>
    /// Writes the header, then one record that lists the indices and cites the context. When mapped
    /// is true a further record id is begun and stored in map as the key, with the written record's
    /// id as the value, and that further id is returned; Hashtable.Add throws if the key is already
    /// present.
    /// </summary>
    internal static int WriteMappedRecord(IList<int> indices, Hashtable map, bool mapped, linearUnitsType linearUnits, angularUnitsType angularUnits)
    {
        string line;
        int contextId = WriteUnitsHeader(linearUnits, angularUnits);
        string recordName = string.Empty;
        line = string.Empty;
        string contextText;
        string indexText = string.Empty;
        // The index text is built once and reused in the line that is written.
        ValueTextHelper.AppendIntIndexList(indices, ref indexText);
        line = line + indexText + StringResolver.Lookup(966162395);
        contextText = StringResolver.Lookup(966140020) + Convert.ToString(contextId);
        line += contextText;
        line += ValueTextHelper.DefaultText;

        StreamWriter output = ModelExporter.GetOutput();
        recordName = StringResolver.Lookup(966210574);
        int id = ModelExporter.BeginRecord(recordName, ref line);
        line = line + indexText + StringResolver.Lookup(966162395);
        contextText = StringResolver.Lookup(966140020) + Convert.ToString(contextId);
        line += contextText;
        line += ValueTextHelper.DefaultText;
        output.WriteLine(line);

        // Only the mapped case returns an id other than the one just written.
        if (mapped)
        {
            int mappedId = ModelExporter.BeginRecord(recordName, ref line);
            map.Add(mappedId, id);
            return mappedId;
        }
        return id;
    }

    /// <summary>
    /// Writes the header, then a record that cites a single unit id and the context; it is closed
    /// with its own looked-up ending rather than the default text.
    /// </summary>
    internal static int WriteUnitsRecord(int unitId, linearUnitsType linearUnits, angularUnitsType angularUnits)
    {
        int contextId = WriteUnitsHeader(linearUnits, angularUnits);
        string line = string.Empty;
        StreamWriter output = ModelExporter.GetOutput();
        int id = ModelExporter.BeginRecord(StringResolver.Lookup(966211565), ref line);
        string itemText = StringResolver.Lookup(966140020) + Convert.ToString(unitId) + StringResolver.Lookup(966134232);
        line = line + itemText + StringResolver.Lookup(966162395);
        string contextText = StringResolver.Lookup(966140020) + Convert.ToString(contextId);
        line += contextText;
        line += StringResolver.Lookup(966177502);
        output.WriteLine(line);
        return id;
    }

    /// <summary>
    /// Same as the single-id overload, but the record lists a set of indices and uses its own
    /// record name.
    /// </summary>
    internal static int WriteUnitsRecord(List<int> indices, linearUnitsType linearUnits, angularUnitsType angularUnits)
    {
        int contextId = WriteUnitsHeader(linearUnits, angularUnits);
        string line = string.Empty;
        string indexText = string.Empty;
        ValueTextHelper.AppendIntIndexList(indices, ref indexText);
        StreamWriter output = ModelExporter.GetOutput();
        int id = ModelExporter.BeginRecord(StringResolver.Lookup(966211546), ref line);
        line = line + indexText + StringResolver.Lookup(966162395);
        string contextText = StringResolver.Lookup(966140020) + Convert.ToString(contextId);
        line += contextText;
        line += StringResolver.Lookup(966177502);
        output.WriteLine(line);
        return id;
    }

    /// <summary>
    /// Like the list overload of WriteUnitsRecord, but it uses the prefixed list helper and hands
    /// the context id back through contextId so the caller can cite it again.
    /// </summary>
    internal static int WriteListRecordWithRef(List<int> indices, ref int contextId, linearUnitsType linearUnits, angularUnitsType angularUnits)
    {
        contextId = WriteUnitsHeader(linearUnits, angularUnits);
        string recordName = StringResolver.Lookup(966211510);
        string line = string.Empty;
        int id = ModelExporter.BeginRecord(recordName, ref line);
        string indexText = string.Empty;
        ValueTextHelper.AppendPrefixedIntList(indices, ref indexText);
        line = line + indexText + StringResolver.Lookup(966162395);
        string contextText = StringResolver.Lookup(966140020) + Convert.ToString(contextId);
        line += contextText;
        line += StringResolver.Lookup(966177502);
        ModelExporter.GetOutput().WriteLine(line);
        return id;
    }

    /// <summary>
    /// Writes the millimetre unit set: plane angle, dimensions, a converted measure of the plane
    /// angle, solid angle and length, then uncertainty on length and the context that ties them
    /// together. Other length units go to the overload that takes the angle unit, in degrees.
    /// Every record id must exist before a later record cites it, so the order matters.
    /// </summary>
    internal static int WriteUnitsHeader(linearUnitsType linearUnits)
    {
        StreamWriter output = ModelExporter.GetOutput();
        // Without an output stream nothing is written and 0 is returned.
        if (output == null)
            return 0;

        if (linearUnits != linearUnitsType.Millimeters)
            return WriteUnitsHeader(linearUnits, angularUnitsType.DecimalDegrees);

        string format;

        string planeAngleLine = string.Empty;
        int planeAngleId = ModelExporter.BeginRecord(StringResolver.Lookup(966211430), ref planeAngleLine);
        output.WriteLine(planeAngleLine);

        string dimensionsLine = string.Empty;
        int dimensionsId = ModelExporter.BeginRecord(StringResolver.Lookup(966211362), ref dimensionsLine);
        output.WriteLine(dimensionsLine);

        string measureLine = string.Empty;
        // The measure cites the plane angle id, so the plane angle must be written before it.
        int measureId = ModelExporter.BeginRecord(StringResolver.Lookup(966211308), ref measureLine);
        format = string.Format(StringResolver.Lookup(966211265), planeAngleId);
        measureLine += format;
        output.WriteLine(measureLine);

        string conversionLine = string.Empty;
        // The conversion cites the measure and the dimensions, so it can only follow both.
        int conversionId = ModelExporter.BeginRecord(StringResolver.Lookup(966211253), ref conversionLine);
        format = string.Format(StringResolver.Lookup(966211219), measureId, dimensionsId);
        conversionLine += format;
        output.WriteLine(conversionLine);

        string solidAngleLine = string.Empty;
        int solidAngleId = ModelExporter.BeginRecord(StringResolver.Lookup(966211164), ref solidAngleLine);
        output.WriteLine(solidAngleLine);

        string lengthLine = string.Empty;
        int lengthId = ModelExporter.BeginRecord(StringResolver.Lookup(966211099), ref lengthLine);
        output.WriteLine(lengthLine);

        string uncertaintyLine = string.Empty;
        int uncertaintyId = ModelExporter.BeginRecord(StringResolver.Lookup(966209991), ref uncertaintyLine);
        // Uncertainty cites the length id, so it comes after the length record.
        format = string.Format(StringResolver.Lookup(966209980), lengthId);
        uncertaintyLine += format;
        output.WriteLine(uncertaintyLine);

        string contextLine = string.Empty;
        // The context cites uncertainty, conversion, solid angle and length ids; the plain plane
        // angle is reached only through the measure and then the conversion.
        int contextId = ModelExporter.BeginRecord(StringResolver.Lookup(966209864), ref contextLine);
        format = string.Format(StringResolver.Lookup(966209817), uncertaintyId, conversionId, solidAngleId, lengthId);
        contextLine += format;
        output.WriteLine(contextLine);

        return contextId;
    }

    /// <summary>
    /// Writes solid angle and plane angle records, an optional degree conversion, one length unit
    /// chosen by linearUnits, then uncertainty and a context record, and returns the context id.
    /// For inches, feet and miles the length is written as a base length plus a measure and a
    /// conversion, and the conversion id is what later records cite.
    /// </summary>
    internal static int WriteUnitsHeader(linearUnitsType linearUnits, angularUnitsType angularUnits)
    {
        StreamWriter output = ModelExporter.GetOutput();
        if (output == null)
            return 0;

        string format = string.Empty;
        // Starts at 0, but every branch of the switch below either assigns it or throws.
        int lengthId = 0;
        string measureText = string.Empty;
        string dimensionsText;
        string conversionText;
        int dimensionsId;
        int measureId;
        int conversionId;

        string solidAngleLine = string.Empty;
        int solidAngleId = ModelExporter.BeginRecord(StringResolver.Lookup(966211164), ref solidAngleLine);
        output.WriteLine(solidAngleLine);

        string planeAngleLine = string.Empty;
        int planeAngleId = ModelExporter.BeginRecord(StringResolver.Lookup(966211430), ref planeAngleLine);
        output.WriteLine(planeAngleLine);

        // For decimal degrees a dimensions record, a measure citing the plane angle, and a
        // conversion citing both are written before any length record.
        if (angularUnits == angularUnitsType.DecimalDegrees)
        {
            dimensionsText = string.Empty;
            dimensionsId = ModelExporter.BeginRecord(StringResolver.Lookup(966211362), ref dimensionsText);
            output.WriteLine(dimensionsText);

            string angleMeasureText = string.Empty;
            measureId = ModelExporter.BeginRecord(StringResolver.Lookup(966211308), ref angleMeasureText);
            format = string.Format(StringResolver.Lookup(966211265), planeAngleId);
            angleMeasureText += format;
            output.WriteLine(angleMeasureText);

            conversionText = string.Empty;
            // planeAngleId is reassigned to the conversion record, so the context cites the degree
            // conversion; for other angular units it keeps the plain plane angle id.
            planeAngleId = ModelExporter.BeginRecord(StringResolver.Lookup(966211253), ref conversionText);
            format = string.Format(StringResolver.Lookup(966211219), measureId, dimensionsId);
            conversionText += format;
            output.WriteLine(conversionText);
        }

        string lengthLine = string.Empty;
        switch (linearUnits)
        {
            // Millimetres, centimetres, metres and kilometres each write a single length record,
            // and its id is cited directly.
            case linearUnitsType.Millimeters:
                lengthId = ModelExporter.BeginRecord(StringResolver.Lookup(966211099), ref lengthLine);
                output.WriteLine(lengthLine);
                break;
            case linearUnitsType.Centimeters:
                lengthId = ModelExporter.BeginRecord(StringResolver.Lookup(966209724), ref lengthLine);
                output.WriteLine(lengthLine);
                break;
            case linearUnitsType.Meters:
                lengthId = ModelExporter.BeginRecord(StringResolver.Lookup(966209656), ref lengthLine);
                output.WriteLine(lengthLine);
                break;
            case linearUnitsType.Kilometers:
                lengthId = ModelExporter.BeginRecord(StringResolver.Lookup(966209582), ref lengthLine);
                output.WriteLine(lengthLine);
                break;
            // Inches write a base length record with the same lookup as metres, then dimensions, a
            // measure citing that base length, and a conversion citing measure and dimensions.
            case linearUnitsType.Inches:
                lengthId = ModelExporter.BeginRecord(StringResolver.Lookup(966209656), ref lengthLine);
                output.WriteLine(lengthLine);
                dimensionsText = string.Empty;
                // Inches use their own dimensions lookup, while feet and miles reuse the one used
                // for angles.
                dimensionsId = ModelExporter.BeginRecord(StringResolver.Lookup(966210537), ref dimensionsText);
                output.WriteLine(dimensionsText);
                measureId = ModelExporter.BeginRecord(StringResolver.Lookup(966210515), ref measureText);
                format = string.Format(StringResolver.Lookup(966210483), lengthId);
                measureText += format;
                output.WriteLine(measureText);
                conversionText = string.Empty;
                conversionId = ModelExporter.BeginRecord(StringResolver.Lookup(966211253), ref conversionText);
                format = string.Format(StringResolver.Lookup(966210407), measureId, dimensionsId);
                conversionText += format;
                // lengthId is replaced by the conversion id, so uncertainty and the context cite
                // the converted unit, not the base length.
                lengthId = conversionId;
                output.WriteLine(conversionText);
                break;
            // Feet follow the inches pattern with their own measure and conversion formats.
            case linearUnitsType.Feet:
                lengthId = ModelExporter.BeginRecord(StringResolver.Lookup(966209656), ref lengthLine);
                output.WriteLine(lengthLine);
                dimensionsText = string.Empty;
                dimensionsId = ModelExporter.BeginRecord(StringResolver.Lookup(966211362), ref dimensionsText);
                output.WriteLine(dimensionsText);
                measureId = ModelExporter.BeginRecord(StringResolver.Lookup(966210515), ref measureText);
                format = string.Format(StringResolver.Lookup(966210347), lengthId);
                measureText += format;
                output.WriteLine(measureText);
                conversionText = string.Empty;
                conversionId = ModelExporter.BeginRecord(StringResolver.Lookup(966211253), ref conversionText);
                format = string.Format(StringResolver.Lookup(966210319), measureId, dimensionsId);
                conversionText += format;
                lengthId = conversionId;
                output.WriteLine(conversionText);
                break;
            // Miles follow the same pattern with their own measure and conversion formats.
            case linearUnitsType.Miles:
                lengthId = ModelExporter.BeginRecord(StringResolver.Lookup(966209656), ref lengthLine);
                output.WriteLine(lengthLine);
                dimensionsText = string.Empty;
                dimensionsId = ModelExporter.BeginRecord(StringResolver.Lookup(966211362), ref dimensionsText);
                output.WriteLine(dimensionsText);
                measureId = ModelExporter.BeginRecord(StringResolver.Lookup(966210515), ref measureText);
                format = string.Format(StringResolver.Lookup(966210291), lengthId);
                measureText += format;
                output.WriteLine(measureText);
                conversionText = string.Empty;
                conversionId = ModelExporter.BeginRecord(StringResolver.Lookup(966211253), ref conversionText);
                format = string.Format(StringResolver.Lookup(966210216), measureId, dimensionsId);
                conversionText += format;
                lengthId = conversionId;
                output.WriteLine(conversionText);
                break;
            default:
                // Any other linear unit throws, after the angle records have already been written
                // to the output.
                throw new Exception(StringResolver.Lookup(966210205) + linearUnits.ToString());
        }

        string uncertaintyLine = string.Empty;
        int uncertaintyId = ModelExporter.BeginRecord(StringResolver.Lookup(966209991), ref uncertaintyLine);
        // For inches, feet and miles, lengthId here is the conversion id.
        format = string.Format(StringResolver.Lookup(966210161), lengthId);
        uncertaintyLine += format;
        output.WriteLine(uncertaintyLine);

        string contextLine = string.Empty;
        int contextId = ModelExporter.BeginRecord(StringResolver.Lookup(966210098), ref contextLine);
        // This context uses its own record name and format and cites uncertainty, length, solid
        // angle and plane angle ids in that order, unlike the millimetre overload.
        format = string.Format(StringResolver.Lookup(966217154), uncertaintyId, lengthId, solidAngleId, planeAngleId);
        contextLine += format;
        output.WriteLine(contextLine);

        return contextId;
    }
}
