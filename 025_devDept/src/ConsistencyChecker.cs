/*
 * Runs two checks over the nodes in context.gqh, each visiting ring entries 0 to 2 of every node.
 * Both save the flag read by aiz.nfl, switch it off while they run, and restore the saved value at
 * the end. Each problem adds to an error count and, when NoteRegistry is enabled, records a note.
 * A check returns true only when its count stays zero.
 */
using System;
internal static class ConsistencyChecker
{
	/// <summary>
	/// Shared by both checks for the point predicates they evaluate.
	/// </summary>
	private static Registry2 registry = Registry2.mvn();
	/// <summary>
	/// Flags three faults per node. The first is a zero or negative registry value for slot 0's
	/// start, end and apex. The second is a twin whose own twin is not this node and slot. The
	/// third is a twin whose endpoints are not this entry's endpoints reversed. Twins with Index -1
	/// are skipped, since there is nothing to compare.
	/// </summary>
	public static bool ValidateTopology(Context3 context)
	{
		Registry3<Note> notes = NoteRegistry.GetInstance();
		bool wasEnabled = aiz.nfl();
		aiz.nfm(false);
		int errorCount = 0;
		RingEntry entry = default(RingEntry);
		RingEntry twin = default(RingEntry);
		RingEntry twinOfTwin = default(RingEntry);
		foreach (SolverNode node in context.gqh)
		{
			entry.absk = node;
			entry.absl = 0;
			while (entry.absl < 3)
			{
				Element3 start = entry.absz();
				Element3 end = entry.abta();
				// The three-point test runs only for slot 0, once per node.
				if (entry.absl == 0)
				{
					Element3 apex = entry.abtb();
					if (registry.__n4e7b6118ccd7686e093a879d(start, end, apex) <= 0.0)
					{
						if (NoteRegistry.IsEnabled())
						{
							notes.Replace(string.Format(StringLookup.GetString(1159830232), node.Index), StringLookup.GetString(1159829773));
						}
						errorCount++;
					}
				}
				entry.absq(ref twin);
				if (twin.absk.Index != -1)
				{
					twin.absq(ref twinOfTwin);
					// The error is always counted, but the note is written only when the twin of
					// the twin lands on the same node with a different slot.
					if ((object)entry.absk != twinOfTwin.absk || entry.absl != twinOfTwin.absl)
					{
						if ((object)entry.absk == twinOfTwin.absk && NoteRegistry.IsEnabled())
						{
							notes.Replace(StringLookup.GetString(1159829800), StringLookup.GetString(1159829773));
						}
						errorCount++;
					}
					Element3 twinStart = twin.absz();
					Element3 twinEnd = twin.abta();
					if (start != twinEnd || end != twinStart)
					{
						if (NoteRegistry.IsEnabled())
						{
							notes.Replace(StringLookup.GetString(1159829885), StringLookup.GetString(1159829773));
						}
						errorCount++;
					}
				}
				entry.absl++;
			}
		}
		context.grr();
		// Elements whose vpr.absk is null produce a note but are not added to errorCount, so they
		// do not change the result.
		foreach (Element3 element in context.gqj.Values)
		{
			if (element.vpr.absk == null && NoteRegistry.IsEnabled())
			{
				notes.Replace(StringLookup.GetString(1159829926) + element.xpc + StringLookup.GetString(1159829936), StringLookup.GetString(1159829773));
			}
		}
		aiz.nfm(wasEnabled);
		return errorCount == 0;
	}
	public static bool HasViolations(Context3 context)
	{
		return HasViolations(context, justOwnedFacets: false);
	}
	public static bool HasStrictViolations(Context3 context)
	{
		return HasViolations(context, justOwnedFacets: true);
	}
	/// <summary>
	/// Each edge pair is tested once, from the node with the lower Index. It is skipped when the
	/// twin's Index is -1, when RingEntry.abtp holds for the twin node, or when any of the four
	/// points is gqz, gra or grb. The strict form also skips edges whose owner's nzo is not -1, but
	/// only while context.gqx is set. A positive mvo value counts as a violation, and true means
	/// none were found.
	/// </summary>
	private static bool HasViolations(Context3 context, bool justOwnedFacets)
	{
		Element3 first = context.gqz;
		Element3 second = context.gra;
		Element3 third = context.grb;
		Registry3<Note> notes = NoteRegistry.GetInstance();
		bool wasEnabled = aiz.nfl();
		aiz.nfm(false);
		int errorCount = 0;
		RingEntry entry = default(RingEntry);
		RingEntry twin = default(RingEntry);
		HalfEdgeRef halfEdge = default(HalfEdgeRef);
		foreach (SolverNode node in context.gqh)
		{
			entry.absk = node;
			entry.absl = 0;
			while (entry.absl < 3)
			{
				Element3 p1 = entry.absz();
				Element3 p2 = entry.abta();
				Element3 p3 = entry.abtb();
				entry.absq(ref twin);
				Element3 p4 = twin.abtb();
				bool check = (entry.absk.Index < twin.absk.Index && !RingEntry.abtp(twin.absk)) && twin.absk.Index != -1 && p1 != first && p1 != second && p1 != third && p2 != first && p2 != second && p2 != third && p3 != first && p3 != second && p3 != third && p4 != first && p4 != second && p4 != third;
				if (justOwnedFacets && context.gqx && check)
				{
					entry.abtm(ref halfEdge);
					if (halfEdge.Owner.nzo != -1)
					{
						check = false;
					}
				}
				if (check && registry.mvo(p1, p2, p3, p4) > 0.0)
				{
					if (NoteRegistry.IsEnabled())
					{
						notes.Replace(string.Format(StringLookup.GetString(1159830008), entry.absk.Index, twin.absk.Index), StringLookup.GetString(1159829537));
					}
					errorCount++;
				}
				entry.absl++;
			}
		}
		aiz.nfm(wasEnabled);
		return errorCount == 0;
	}
}
