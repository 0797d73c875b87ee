/*
 * Keeps a two-way map between integer codes and names, which subclasses fill through Add.
 * TryCreate picks one of four singleton tables from an InternedString kind.
 */
using System.Collections.Generic;

internal abstract class CodeTableBase
{
	public abstract string GetTableName();

	protected readonly Dictionary<int, string> IdToName = new Dictionary<int, string>(250);

	protected readonly Dictionary<string, int> NameToId = new Dictionary<string, int>(250);

	protected CodeTableBase()
	{
	}

	public IReadOnlyDictionary<int, string> GetIdToName()
	{
		return IdToName;
	}

	public IReadOnlyDictionary<string, int> GetNameToId()
	{
		return NameToId;
	}

	public bool ContainsName(string name)
	{
		return NameToId.ContainsKey(name);
	}

	public bool ContainsId(int code)
	{
		return IdToName.ContainsKey(code);
	}

	public virtual string GetName(int code)
	{
		string value;
		if (!IdToName.TryGetValue(code, out value))
		{
			return StringTable.Get(873862266);
		}
		return value;
	}

	/// <summary>
	/// Returns -1 for an unknown name; a null name throws from the dictionary lookup.
	/// </summary>
	public virtual int GetId(string name)
	{
		int value;
		if (!NameToId.TryGetValue(name, out value))
		{
			return -1;
		}
		return value;
	}

	/// <summary>
	/// A repeated code overwrites its name, but a name keeps the first code it was added with.
	/// Add(5, x) then Add(7, x) leaves GetId(x) at 5, while GetName(7) returns x.
	/// </summary>
	protected void Add(int code, string name)
	{
		IdToName[code] = name;
		if (!NameToId.ContainsKey(name))
		{
			NameToId[name] = code;
		}
	}

	/// <summary>
	/// Checks the kinds in order, and returns false with a null table for a null or unmatched kind.
	/// </summary>
	public static bool TryCreate(InternedString kind, out CodeTableBase table)
	{
		table = null;
		if (kind == null)
		{
			return false;
		}
		if (kind.Matches(InternedString.Primary))
		{
			table = EncodingRegistry.GetInstance();
			return true;
		}
		if (kind.Matches(InternedString.Secondary))
		{
			table = ComponentFactoryB.GetInstance();
			return true;
		}
		if (kind.Matches(InternedString.Tertiary))
		{
			table = ComponentFactoryC.GetInstance();
			return true;
		}
		if (kind.Matches(InternedString.Quaternary))
		{
			table = ComponentFactoryD.GetInstance();
			return true;
		}
		return false;
	}
}
