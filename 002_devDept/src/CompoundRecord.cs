/*
 * Parses a record body into a list of referenced ids and one trailing integer, then, on a later
 * Resolve call, looks each id up in the shared registry and sorts the nodes it finds into typed
 * lists. Resolve works as a state step on Kind. Unparsed text becomes Parsed, and Parsed becomes
 * Resolved once references are found. The constructor runs just one step, so the caller must call
 * Resolve again to fill the lists.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class CompoundRecord : CachedNode
{
	internal List<int> Indices;
	internal CachedNode Target3;
	internal List<Material3> Rules;
	internal List<Marker2> Markers;
	internal List<ParsedEntry2> Labels;
	internal List<Header> Headers;
	internal List<MatrixRecord> Shapes;
	internal List<NestedGroup> Notes;
	internal int Version;

	internal CompoundRecord(int id, string kind, string body, Hashtable registry) : base(id, kind, body, registry)
	{
		Target3 = null;
		Version = -1;
		Labels = new List<ParsedEntry2>();
		Markers = new List<Marker2>();
		Rules = new List<Material3>();
		Headers = new List<Header>();
		Shapes = new List<MatrixRecord>();
		Notes = new List<NestedGroup>();
		Resolve();
	}

	/// <summary>
	/// Each call runs one step. Unparsed parses the text, Parsed looks up the ids, and Resolved
	/// only sets IsActive. Any other Kind returns with IsActive false.
	/// </summary>
	internal override void Resolve()
	{
		IsActive = false;
		switch (Kind)
		{
			default:
				return;
			case ParseState2.Unparsed:
				string text = Body;
				int open = text.IndexOf(StringTable.Get(-908939393));
				int close = text.IndexOf(StringTable.Get(-908939401));
				Indices = new List<int>();
				// Takes the text between the first opening delimiter and the first closing
				// delimiter. This assumes both are present and the closing one comes after the
				// opening one.
				string list = text.Substring(open + 1, close - open - 1);
				string field = string.Empty;
				int id = -1;
				while (list.Length > 0)
				{
					// The loop ends only because SplitFirstField shortens list on each call.
					ArgumentText.SplitFirstField(ref list, ref field);
					field = field.Trim();
					// Drops the first character of each field. If the rest does not parse,
					// TryParse sets id to 0, so 0 is added rather than -1.
					field = field.Remove(0, 1);
					int.TryParse(field, out id);
					Indices.Add(id);
				}
				// After the list, everything up to and including the separator is removed and the
				// rest is parsed as Version. A missing separator gives IndexOf -1, so Remove(0, 0)
				// keeps the text. A parse failure sets Version to 0.
				text = text.Remove(0, close + 1);
				int separator = text.IndexOf(StringTable.Get(-908949856));
				text = text.Remove(0, separator + 1);
				text = text.Trim();
				int.TryParse(text, out Version);
				IsActive = false;
				Kind = ParseState2.Parsed;
				return;
			case ParseState2.Parsed:
				ParsedEntry2 entry = null;
				Header header = null;
				Material3 rule = null;
				Marker2 marker = null;
				// Each id is tried against all six types. The first match in the order Header,
				// ParsedEntry2, MatrixRecord, Material3, Marker2, NestedGroup wins, and ids
				// matching none are skipped. The lists are not cleared first, so a repeated Parsed
				// call appends the same nodes again.
				for (int i = 0; i < Indices.Count; i++)
				{
					header = FindById(Indices[i], Registry) as Header;
					entry = FindById(Indices[i], Registry) as ParsedEntry2;
					marker = FindById(Indices[i], Registry) as Marker2;
					rule = FindById(Indices[i], Registry) as Material3;
					MatrixRecord shape = FindById(Indices[i], Registry) as MatrixRecord;
					NestedGroup note = FindById(Indices[i], Registry) as NestedGroup;
					if (header != null)
					{
						Headers.Add(header);
					}
					else if (entry != null)
					{
						Labels.Add(entry);
					}
					else if (shape != null)
					{
						Shapes.Add(shape);
					}
					else if (rule != null)
					{
						Rules.Add(rule);
					}
					else if (marker != null)
					{
						Markers.Add(marker);
					}
					else if (note != null)
					{
						Notes.Add(note);
					}
				}
				// entry and header hold only the last id's lookup, so this tests just the final
				// index.
				if (entry != null || header != null)
				{
					IsActive = true;
					Kind = ParseState2.Resolved;
				}
				// Version is used as an id here. When this lookup or the list fails, Kind stays
				// Parsed, so the next Resolve retries.
				Target3 = FindById(Version, Registry);
				if (Indices.Count > 0 && Target3 != null)
				{
					IsActive = true;
					Kind = ParseState2.Resolved;
					return;
				}
				break;
			case ParseState2.Resolved:
				IsActive = true;
				break;
		}
	}
}
