/// <summary>
/// Parses and links an entry in steps. Each Resolve call advances Kind by at most one state: from
/// Unparsed, which reads Index and IsEnabled from Body, to Parsed, which looks up Index in
/// Registry, to Resolved. The constructor makes one call, so further calls are needed to link the
/// target.
/// </summary>
internal sealed class SectionEntry : CachedNode
{
	public int Index;

	public bool IsEnabled;

	public SectionTarget Target5;

	public SectionEntry(int id, string label, string body, System.Collections.Hashtable registry) : base(id, label, body, registry)
	{
		Index = -1;
		IsEnabled = false;
		Target5 = null;
		Resolve();
	}

	internal override void Resolve()
	{
		IsActive = false;
		ParseState2 state = Kind;
		string remaining;
		string field;
		switch (state)
		{
		case ParseState2.Unparsed:
			remaining = Body;
			field = string.Empty;
			ArgumentText.SplitFirstField(ref remaining, ref field);
			ArgumentText.SplitFirstField(ref remaining, ref field);
			field = field.Trim();
			// The trimmed second field loses its first character before parsing, so "x12" gives
			// Index 12. An empty field makes Remove throw, and a failed parse sets Index to 0.
			field = field.Remove(0, 1);
			int.TryParse(field, out Index);
			ArgumentText.SplitFirstField(ref remaining, ref field);
			field = field.Trim();
			if (field == StringTable.Get(-908953456))
			{
				IsEnabled = true;
			}
			else
			{
				IsEnabled = false;
			}

			IsActive = false;
			Kind = ParseState2.Parsed;
			break;
		case ParseState2.Parsed:
			// When no SectionTarget has that id, Kind stays Parsed and IsActive stays false, so a
			// later Resolve retries the lookup.
			Target5 = FindById(Index, Registry) as SectionTarget;
			if (Target5 != null)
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
