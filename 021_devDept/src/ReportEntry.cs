/*
 * Container entity that also keeps the first two fields of its record as Label and Unit.
 */
using System.Collections;

internal sealed class ReportEntry : ContainerEntity
{
	internal string Label;

	internal string Unit;

	internal ReportEntry(ConfigRecord record, Hashtable table)
		: base(record, table)
	{
		Label = record.GetField(0);
		Unit = record.GetField(1);
	}
}
