/*
 * Writes short chains of records to the exporter's output stream. Each record is started by
 * ModelExporter.BeginRecord, which returns its handle, and is then given one formatted line and a
 * terminator and written at once. A record refers to earlier ones by handle, so the records must
 * be written in this order. WriteVectorReport writes seven records from a three-component vector,
 * WriteScaledReport writes four that also carry a scale and a type record, and WriteLabeledValue
 * writes one. Each method returns its last record's handle, or 0 when there is no output stream.
 */
using System.IO;
using System.Globalization;

internal sealed class TraceWriter
{
    internal static int WriteVectorReport(double[] vector)
    {
        // With no output stream nothing is written and 0 is returned, so 0 is not a real handle.
        StreamWriter sw = ModelExporter.GetOutput();
        if (sw == null)
            return 0;

        string itemLine = string.Empty;

        string dataString = string.Empty;
        // BeginRecord starts a record in dataString and returns its handle, which later records refer to.
        int vectorId = ModelExporter.BeginRecord(StringResolver.GetString(-436552530), ref dataString);

        // Only the first three entries of vector are read; the invariant culture keeps the number
        // format independent of the machine's locale.
        itemLine = string.Format(StringResolver.GetString(-436552638),
            vector[0].ToString(StringResolver.GetString(-436552567), CultureInfo.InvariantCulture.NumberFormat),
            vector[1].ToString(StringResolver.GetString(-436552567), CultureInfo.InvariantCulture.NumberFormat),
            vector[2].ToString(StringResolver.GetString(-436552567), CultureInfo.InvariantCulture.NumberFormat));

        dataString += itemLine;
        dataString += StringResolver.GetString(-436523877);
        sw.WriteLine(dataString);

        string xData = string.Empty;
        int xDataId = ModelExporter.BeginRecord(StringResolver.GetString(-436552588), ref xData);
        // This record points to the vector record, and each record after it points to the one
        // written just before.
        itemLine = string.Format(StringResolver.GetString(-436552681), vectorId);
        xData += itemLine;
        xData += StringResolver.GetString(-436523877);
        sw.WriteLine(xData);

        string groupData = string.Empty;
        int groupId = ModelExporter.BeginRecord(StringResolver.GetString(-436552704), ref groupData);
        itemLine = string.Format(StringResolver.GetString(-436552643), xDataId);
        groupData += itemLine;
        groupData += StringResolver.GetString(-436523877);
        sw.WriteLine(groupData);

        string recordData = string.Empty;
        int recordId = ModelExporter.BeginRecord(StringResolver.GetString(-436552663), ref recordData);
        itemLine = string.Format(StringResolver.GetString(-436552681), groupId);
        recordData += itemLine;
        recordData += StringResolver.GetString(-436523877);
        sw.WriteLine(recordData);

        string entryData = string.Empty;
        int entryId = ModelExporter.BeginRecord(StringResolver.GetString(-436558906), ref entryData);
        itemLine = string.Format(StringResolver.GetString(-436558875), recordId);
        entryData += itemLine;
        entryData += StringResolver.GetString(-436523877);
        sw.WriteLine(entryData);

        string listData = string.Empty;
        int listId = ModelExporter.BeginRecord(StringResolver.GetString(-436558960), ref listData);
        itemLine = string.Format(StringResolver.GetString(-436552681), entryId);
        listData += itemLine;
        listData += StringResolver.GetString(-436523877);
        sw.WriteLine(listData);

        string endOfFile = string.Empty;
        int lastHandle = ModelExporter.BeginRecord(StringResolver.GetString(-436558926), ref endOfFile);
        itemLine = string.Format(StringResolver.GetString(-436558875), listId);
        endOfFile += itemLine;
        endOfFile += StringResolver.GetString(-436523877);
        sw.WriteLine(endOfFile);

        // The handle returned is that of the final record, which points to the list record.
        return lastHandle;
    }

    internal static int WriteScaledReport(double[] vector, double scale)
    {
        StreamWriter sw = ModelExporter.GetOutput();
        if (sw == null)
            return 0;

        string itemLine = string.Empty;

        string dataString = string.Empty;
        int vectorId = ModelExporter.BeginRecord(StringResolver.GetString(-436552530), ref dataString);

        // The components use a different format string from WriteVectorReport, while the scale
        // below uses the format from that method.
        itemLine = string.Format(StringResolver.GetString(-436552638),
            vector[0].ToString(StringResolver.GetString(-436496044), CultureInfo.InvariantCulture.NumberFormat),
            vector[1].ToString(StringResolver.GetString(-436496044), CultureInfo.InvariantCulture.NumberFormat),
            vector[2].ToString(StringResolver.GetString(-436496044), CultureInfo.InvariantCulture.NumberFormat));

        dataString += itemLine;
        dataString += StringResolver.GetString(-436523877);
        sw.WriteLine(dataString);

        string typeData = string.Empty;
        int typeId = ModelExporter.BeginRecord(StringResolver.GetString(-436559015), ref typeData);
        // The type record holds only the terminator; its handle is used by the scale record.
        typeData += StringResolver.GetString(-436523877);
        sw.WriteLine(typeData);

        string scaleData = string.Empty;
        int scaleId = ModelExporter.BeginRecord(StringResolver.GetString(-436558994), ref scaleData);
        // The scale record joins the type record, the scale value and the vector record.
        itemLine = string.Format(StringResolver.GetString(-436559100), typeId,
            scale.ToString(StringResolver.GetString(-436552567), CultureInfo.InvariantCulture.NumberFormat), vectorId);
        scaleData += itemLine;
        scaleData += StringResolver.GetString(-436523877);
        sw.WriteLine(scaleData);

        string endOfFile = string.Empty;
        int lastHandle = ModelExporter.BeginRecord(StringResolver.GetString(-436558926), ref endOfFile);
        itemLine = string.Format(StringResolver.GetString(-436558875), scaleId);
        endOfFile += itemLine;
        endOfFile += StringResolver.GetString(-436523877);
        sw.WriteLine(endOfFile);

        return lastHandle;
    }

    internal static int WriteLabeledValue(string label, int value)
    {
        StreamWriter sw = ModelExporter.GetOutput();
        if (sw == null)
            return 0;

        string itemLine = string.Empty;

        string data = string.Empty;
        int entHandle = ModelExporter.BeginRecord(StringResolver.GetString(-436559149), ref data);
        // The label and the value share one record, and its handle is returned.
        itemLine = string.Format(StringResolver.GetString(-436559114), label, value);
        data += itemLine;
        data += StringResolver.GetString(-436523877);
        sw.WriteLine(data);

        return entHandle;
    }
}
