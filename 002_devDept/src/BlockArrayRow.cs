/*
 * Holds a row whose text names two referenced nodes, and links them through repeated Resolve calls
 * that share one registry. The first call, from the constructor, parses both ids from Body and
 * marks the row Parsed. A later call looks up a ParsedBlockNode and a Footer by those ids, and
 * only when both exist does the row become active and Resolved.
 */
using System.Collections;

internal sealed class BlockArrayRow : CachedNode
{
	private int startReferenceId;

	private int endReferenceId;

	internal ParsedBlockNode FirstItem;

	internal Footer SecondItem;

	internal BlockArrayRow(int id, string ownerId, string name, Hashtable registry) : base(id, ownerId, string.Empty, registry)
	{
		startReferenceId = -1;
		endReferenceId = -1;
		FirstItem = null;
		SecondItem = null;
		Body = name;
		Resolve();
	}

	internal override void Resolve()
	{
		IsActive = false;

		switch (Kind)
		{
			case ParseState2.Unparsed:

				string s = Body;
				string s1 = string.Empty;
				int i = -1;

				ArgumentText.SplitFirstField(ref s, ref s1);
				s1 = s1.Trim();
				// Drops the trimmed field's first character before parsing; a field that fails to
				// parse sets the id to 0, since TryParse outputs 0 on failure.
				s1 = s1.Remove(0, 1);
				int.TryParse(s1, out i);
				startReferenceId = i;

				ArgumentText.SplitFirstField(ref s, ref s1);
				s1 = s1.Trim();
				s1 = s1.Remove(0, 1);
				int.TryParse(s1, out i);
				endReferenceId = i;

				IsActive = false;
				Kind = ParseState2.Parsed;

				break;

			case ParseState2.Parsed:

				FirstItem = FindById(startReferenceId, Registry) as ParsedBlockNode;
				SecondItem = FindById(endReferenceId, Registry) as Footer;

				if (FirstItem != null && SecondItem != null)
				{
					IsActive = true;
					Kind = ParseState2.Resolved;
				}

				break;

			case ParseState2.Resolved:

				IsActive = true;
				break;
		}
	}
}
