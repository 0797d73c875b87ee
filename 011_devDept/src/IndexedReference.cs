/*
 * Element2 holding two numeric ids read from its Text, later resolved against the shared element
 * dictionary into a PrimaryTarget and a SecondaryTarget. Each call to Reset advances a small state
 * machine by one step: Unparsed text yields the two ids, Parsed ids are looked up, and Resolved
 * only marks Visited.
 */
using System.Collections.Generic;

internal sealed class IndexedReference : Element2
{
	internal IndexedReference(int id, string name, string text, Dictionary<int, Element2> elements, ref int counter, bool flag) : base(id, name, text, elements, ref counter, flag)
	{
		this.secondaryId = -1;
		this.SecondaryLink = null;
		// Only one step runs here; if Kind starts Unparsed, the links are resolved only by a later
		// Reset call.
		this.Reset(elements, flag);
	}

	internal override void Reset(Dictionary<int, Element2> elements, bool flag)
	{
		this.Visited = false;
		switch (this.Kind)
		{
		case ParseState2.Unparsed:
		{
			string s = this.Text;
			string s2 = string.Empty;
			string s3 = string.Empty;
			int num = -1;
			StepValueHelper.SplitAtOpenParen(ref s, ref s2);
			StepValueHelper.SplitTopLevelComma(ref s, ref s3);
			StepValueHelper.SplitAtCloseParen(ref s3, ref s2);
			// The primaryId comes from s2 as last set by SplitAtCloseParen, and the secondaryId
			// comes from s as left by the comma split.
			s2 = s2.Trim();
			// Remove(0, 1) drops the leading character and throws on an empty piece; a failed
			// TryParse leaves num at 0, not -1.
			s2 = s2.Remove(0, 1);
			int.TryParse(s2, out num);
			this.primaryId = num;
			s = s.Trim();
			s = s.Remove(0, 1);
			int.TryParse(s, out num);
			this.secondaryId = num;
			this.Visited = false;
			this.Kind = ParseState2.Parsed;
			return;
		}
		case ParseState2.Parsed:
			this.PrimaryLink = (Element2.Find(this.primaryId, elements) as PrimaryTarget);
			// Either link found is enough for Resolved; with neither, Kind stays Parsed and
			// Visited stays false, so a later call retries.
			if (this.PrimaryLink != null)
			{
				this.Visited = true;
				this.Kind = ParseState2.Resolved;
			}
			// The secondary link is looked up with secondaryId.
			this.SecondaryLink = (Element2.Find(this.secondaryId, elements) as SecondaryTarget);
			if (this.SecondaryLink != null)
			{
				this.Visited = true;
				this.Kind = ParseState2.Resolved;
				return;
			}
			break;
		case ParseState2.Resolved:
			this.Visited = true;
			break;
		default:
			return;
		}
	}

	private int primaryId;

	private int secondaryId;

	internal PrimaryTarget PrimaryLink;

	internal SecondaryTarget SecondaryLink;
}
