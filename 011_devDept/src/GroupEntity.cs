/*
 * Parses a group record whose first field is an owner id and whose remaining fields are member
 * ids, then resolves those ids against the entity dictionary. Reset advances one ParseState2 step
 * per call: Unparsed reads the ids, Parsed looks them up, and Resolved only sets Visited. The
 * constructor runs only the first step, so later Reset calls do the lookup.
 */
using System;

internal sealed class GroupEntity : Element2
{
	internal ReferenceList2 Owner;

	internal System.Collections.Generic.List<LoopRef> Members;

	private int ownerId;

	private System.Collections.Generic.List<int> memberIds;

	internal GroupEntity(int id, string name, string text, System.Collections.Generic.Dictionary<int, Element2> entities, ref int position, bool resolve)
		: base(id, name, text, entities, ref position, resolve)
	{
		ownerId = -1;
		Owner = null;
		Members = new System.Collections.Generic.List<LoopRef>();
		memberIds = null;
		Reset(entities, resolve);
	}

	internal override void Reset(System.Collections.Generic.Dictionary<int, Element2> entities, bool resolve)
	{
		Visited = false;
		switch (Kind)
		{
		default:
			return;
		case ParseState2.Unparsed:
		{
			// The owner id is split off the raw text before any markers are stripped.
			string text = Text;
			string token = string.Empty;
			StepValueHelper.SplitTopLevelComma(ref text, ref token);
			token = token.Trim();
			token = token.Remove(0, 1);
			if (int.TryParse(token, out var result))
			{
				ownerId = result;
			}
			else
			{
				ownerId = -1;
			}
			// Drops leading characters until the first marker no longer occurs, so text then
			// starts just past the first character of its last occurrence; the next loop deletes
			// one character at each occurrence of the second marker.
			int index = text.IndexOf(StringResources.GetString(923163388));
			while (index > -1)
			{
				text = text.Remove(0, 1);
				index = text.IndexOf(StringResources.GetString(923163388));
			}
			index = text.IndexOf(StringResources.GetString(923163380));
			while (index > -1)
			{
				text = text.Remove(index, 1);
				index = text.IndexOf(StringResources.GetString(923163380));
			}
			// Ids that fail to parse are stored as -1 rather than dropped. The loop ends because
			// each split either cuts text after a comma or empties it.
			memberIds = new System.Collections.Generic.List<int>();
			while (text.Length > 0)
			{
				StepValueHelper.SplitTopLevelComma(ref text, ref token);
				token = token.Trim();
				token = token.Remove(0, 1);
				if (int.TryParse(token, out result))
				{
					memberIds.Add(result);
				}
				else
				{
					memberIds.Add(-1);
				}
			}
			Visited = false;
			Kind = ParseState2.Parsed;
			break;
		}
		case ParseState2.Parsed:
			Owner = Element2.Find(ownerId, entities) as ReferenceList2;
			// Members is rebuilt from scratch on every attempt, so retries add no duplicates, and
			// ids that are missing or not a LoopRef are skipped.
			Members.Clear();
			for (int i = 0; i < memberIds.Count; i++)
			{
				int key = memberIds[i];
				LoopRef loop = Element2.Find(key, entities) as LoopRef;
				if (loop != null)
				{
					Members.Add(loop);
				}
			}
			// Only the owner decides resolution; otherwise Kind stays Parsed and the next Reset
			// retries.
			if (Owner != null)
			{
				Visited = true;
				Kind = ParseState2.Resolved;
			}
			break;
		case ParseState2.Resolved:
			Visited = true;
			break;
		}
	}
}
