/*
 * Keeps a name and an index taken from a config record. ResolveReference later hands that index
 * and lpx to lqf and keeps any non-null result in lmu, cast by as to ContainerEntity.
 */
using System.Collections;

internal sealed class LinkedResource : ReferenceBase
{
	internal string ResourceName;

	private int linkedIndex = -1;

	internal LinkedResource(ConfigRecord record, Hashtable table) : base(record, table)
	{
		this.lmv = record.ffq(0, 0);
		this.ResourceName = record.ffo(0);
		this.linkedIndex = record.ffr(0, 0);
	}

	internal override void ResolveReference()
	{
		Element2 element = this.lqf(this.linkedIndex, this.lpx);
		bool flag = element != null;
		if (flag)
		{
			this.lmu = (element as ContainerEntity);
		}
	}
}
