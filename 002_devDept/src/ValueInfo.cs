/// <summary>
/// Holds an optional CompositeKey state and three strings that are fixed at construction; only the
/// state can change later. ToString writes the state if it is present. Then, for each non-null
/// part, it writes a label, a fixed separator, the value and a closing piece, and adds a delimiter
/// only when text has already been written. Null parts are skipped entirely, while an empty string
/// still produces its labelled entry.
/// </summary>
internal sealed class ValueInfo
{
	private CompositeKey? state;
	private readonly string name;
	private readonly string category;
	private readonly string owner;

	public ValueInfo(CompositeKey? state, string name, string category, string owner)
	{
		SetState(state);
		this.name = name;
		this.category = category;
		this.owner = owner;
	}

	public CompositeKey? GetState()
	{
		return state;
	}

	public void SetState(CompositeKey? value)
	{
		state = value;
	}

	[DebugHidden]
	public string Name
	{
		get { return name; }
	}

	[DebugHidden]
	public string Category
	{
		get { return category; }
	}

	[DebugHidden]
	public string Owner
	{
		get { return owner; }
	}

	public override string ToString()
	{
		string text = string.Empty;
		if (GetState().HasValue)
		{
			text += string.Format(StringTable.Get(-908863553), GetState());
		}
		text = AppendPart(Name, StringTable.Get(-908863574), text);
		text = AppendPart(Category, StringTable.Get(-908863595), text);
		text = AppendPart(Owner, StringTable.Get(-908863614), text);
		return text;
	}

	internal static string AppendPart(string value, string label, string text)
	{
		if (value == null)
		{
			return text;
		}
		if (text.Length > 0)
		{
			text += StringTable.Get(-908921030);
		}
		text = text + label + StringTable.Get(-908977507) + value + StringTable.Get(-908939513);
		return text;
	}
}
