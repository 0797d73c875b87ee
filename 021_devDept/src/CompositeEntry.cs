/*
 * Builds an entry that groups other entries: the constructor reads a list of member ids and a
 * primary id from the record, then ResolveState looks each id up in the shared entries table.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class CompositeEntry : Element2
{
	internal List<Element2> Members;

	internal Element2 Primary;

	private List<int> memberIds;

	private int primaryId = -1;

	internal CompositeEntry(ConfigRecord record, Hashtable entries) : base(record.ffa, record.fez, string.Empty, entries)
	{
		this.memberIds = new List<int>();
		record.ffs(0, ref this.memberIds);
		this.primaryId = record.ffr(1, 0);
		this.ResolveState();
	}

	internal override void ResolveState()
	{
		Element2 element = lqf(this.primaryId, this.lpx);

		if (element != null)
		{
			this.Primary = element;
		}

		// Members is rebuilt on every call, so ids missing from the table are left out rather than
		// stored as null; Primary keeps its earlier value when its lookup fails.
		this.Members = new List<Element2>();

		foreach (int id in this.memberIds)
		{
			element = lqf(id, this.lpx);

			if (element != null)
			{
				this.Members.Add(element);
			}
		}
	}
}
