/*
 * Turns a config record into an element whose only data is the record's first parameter, kept as
 * SourcePath.
 */
using System.Collections;

internal sealed class SourceEntry : Element2
{
    public string SourcePath;

    internal SourceEntry(ConfigRecord record, Hashtable entities)
        : base(record.Id, record.TypeName, string.Empty, entities)
    {
        SourcePath = record.GetParameter(0);
    }
}
