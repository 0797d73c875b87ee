using System;
using System.Text;

/// <summary>
/// Strongly typed collection of strings that parallels the StringCollection. 
/// Only string are accepted.
/// </summary>
[Serializable]
sealed internal class DelimitedStringList : ObjectListBase
{
	/// <summary>
	/// Checked on each item change; the constructor turns it on.
	/// </summary>
	bool validateEntries;

	public DelimitedStringList()
	{
		SetValidateEntries (true);
	}

	/// <summary>
	/// Separator sets; nothing in this file reads them, and only '|' is used to split and join.
	/// </summary>
	public static readonly string[] LookupKeysPrimary = new string[] { System.Environment.NewLine, "|" };
	public static readonly string[] LookupKeysExtended = new string[] { System.Environment.NewLine, ",", ";", "|", "\t", "\n" };

	/// <summary>
	/// Gets or sets the <see cref='System.String'/> at the specified index.
	/// </summary>
	public string this[int index]
	{
		get { return ( this.sjc()[index] as string ); }
		set { sjc()[index] = value; }
	}

	public bool GetValidateEntries()
	{
		return validateEntries;
	}

	public void SetValidateEntries(bool value)
	{
		validateEntries = value;
	}

	override protected void OnItemChanged(FeatureChangedArgs e)
	{
		// A value that is not a string arrives here as null.
		string s = e.fgk() as string;

		if(GetValidateEntries())
		{
			ClipboardHelper.hqf(s, true);
		}

		base.OnItemChanged (e);
	}

	public int AddItem(string value)
	{
		return (sjc().Add(value));
	}

	/// <summary>
	/// Copies the string array to the end of the collection.
	/// </summary>
	/// <param name='values'>An array of type <see cref='System.String'/> containing the strings to add to the collection.</param>
	public void AddRange(string[] values)
	{
		if(values == null)
			return;

		foreach(string item in values)
			AddItem(item);
	}

	/// <summary>
	/// Adds the strings contained in the <see cref='System.String'/> to the collection.
	/// The string will be split by using the '|' character.
	/// </summary>
	public void AddDelimited(string value)
	{
		// Pieces that are empty or only white space after splitting are dropped but otherwise kept
		// untrimmed, so "a| b |" adds "a" and " b ".
		if((value == null) || (value.Length == 0))
			return;

		foreach(string item in value.Split('|'))
		{
			if(item.Trim().Length != 0)
				AddItem(item);
		}
	}

	/// <summary>
	/// Adds the strings of another list to the end of the collection.
	/// </summary>
	public void AddRange(DelimitedStringList values)
	{
		if(values == null)
			return;

		foreach(string item in values)
			AddItem(item);
	}
	
	public void InsertItem(int index, string value)
	{
		sjc().Insert(index, value);
	}

	public void RemoveItem(string value)
	{
		sjc().Remove(value);
	}

	public void CopyItemsTo(string[] array, int index)
	{
		sjc().CopyTo(array, index);
	}

	public int IndexOfItem(string value)
	{
		return sjc().IndexOf(value);
	}

	public bool ContainsItem(string value)
	{
		return sjc().Contains(value);
	}

	public string Serialize()
	{
		// An empty list serializes to null, not to an empty string.
		if(Count == 0)
			return null;
		
		StringBuilder b = new StringBuilder();

		foreach(string s in this)
		{
			if(b.Length > 0)
				b.Append('|');
			// Items that themselves contain '|' would split into several items when parsed back.
			b.Append(s);
		}

		return b.ToString();
	}

	/// <summary>
	/// Returns null for null or empty input and when every piece is blank, never an empty list;
	/// kept items are trimmed.
	/// </summary>
	static public DelimitedStringList Parse(string value)
	{
		if((value == null) || (value.Length == 0))
			return null;

		string[] array = value.Split(new char[]{'|'});
		DelimitedStringList list = new DelimitedStringList();
		foreach(string item in array)
		{
			string trimed = item.Trim();
			// Each trimmed piece is passed through this check before the blank test, so blank
			// pieces reach it too.
			ClipboardHelper.hqf(trimed, true);
			if(trimed.Length != 0)
				list.AddItem(trimed);
		}

		if(list.Count == 0)
			return null;

		return list;
	}

	public override string ToString()
	{
		return Serialize();
	}
}
