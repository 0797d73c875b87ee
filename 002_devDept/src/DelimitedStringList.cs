using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// List of strings that can be joined into, and parsed from, a single '|'-separated string.
/// </summary>
[Serializable]
internal sealed class DelimitedStringList : ItemListBase
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool validateItems;
	public DelimitedStringList()
	{
		SetValidateItems(true);
	}
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly string[] ShortNames=new string[]{((string)StringTable.plg(-908979425)), ((string)StringTable.plg(-908979438))};
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly string[] LongNames=new string[]{((string)StringTable.plg(-908979425)), ((string)StringTable.plg(-908946747)), ((string)StringTable.plg(-908920099)), ((string)StringTable.plg(-908979438)), ((string)StringTable.plg(-908982339)), ((string)StringTable.plg(-908979450))};
	[IndexerName("Item")]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string this[int index]
	{
		get
		{
			return GetInnerList()[index] as string;
		}
		set
		{
			GetInnerList()[index]=value;
		}
	}
	public bool GetValidateItems()
	{
		return validateItems;
	}
	public void SetValidateItems(bool value)
	{
		validateItems=value;
	}
	/// <summary>
	/// When validation is on, each incoming value is checked before the base class applies the
	/// change.
	/// </summary>
	protected override void OnItemChanged(CollectionChangedArgs args)
	{
		string text=args.GetValue() as string;
		if( GetValidateItems() )
			ClipboardHelper.vzw(text, true);
		base.OnItemChanged(args);
	}
	public int AddItem(string item)
	{
		return GetInnerList().Add(item);
	}
	public void AddRange(string[] items)
	{
		if( items==null )
			return;
		foreach( string text in items )
			AddItem(text);
	}
	/// <summary>
	/// Items that are empty or whitespace-only are skipped, but kept items are added untrimmed and
	/// unvalidated. For example, "a| |b " adds "a" and "b ".
	/// </summary>
	public void AddDelimited(string value)
	{
		if( value==null || value.Length==0 )
			return;
		string[] array=value.Split(new char[]{'|'});
		for( int i=0; i<array.Length; i++ )
		{
			string text=array[i];
			if( text.Trim().Length!=0 )
				AddItem(text);
		}
	}
	public void AddRange(DelimitedStringList items)
	{
		if( items==null )
			return;
		foreach( string item in items )
			AddItem(item);
	}
	public void InsertItem(int index, string item)
	{
		GetInnerList().Insert(index, item);
	}
	public void RemoveItem(string item)
	{
		GetInnerList().Remove(item);
	}
	public void CopyTo2(string[] array, int index)
	{
		GetInnerList().CopyTo(array, index);
	}
	public int IndexOfItem(string item)
	{
		return GetInnerList().IndexOf(item);
	}
	public bool ContainsItem(string item)
	{
		return GetInnerList().Contains(item);
	}
	/// <summary>
	/// Returns null rather than an empty string for an empty list, so a round trip through
	/// FromDelimitedString gives null again.
	/// </summary>
	public string JoinItems()
	{
		if( Count==0 )
			return null;
		var stringBuilder=new StringBuilder();
		foreach( string item in this )
		{
			if( stringBuilder.Length>0 )
				stringBuilder.Append('|');
			stringBuilder.Append(item);
		}
		return stringBuilder.ToString();
	}
	/// <summary>
	/// Each part is trimmed and validated, including empty parts, before empty ones are dropped.
	/// Returns null when the input, or every part of it, is empty.
	/// </summary>
	public static DelimitedStringList FromDelimitedString(string value)
	{
		if( value==null || value.Length==0 )
			return null;
		string[] array=value.Split(new char[]{'|'});
		var list=new DelimitedStringList();
		for( int i=0; i<array.Length; i++ )
		{
			string text=array[i].Trim();
			ClipboardHelper.vzw(text, true);
			if( text.Length!=0 )
				list.AddItem(text);
		}
		if( list.Count==0 )
			return null;
		return list;
	}
	public override string ToString()
	{
		return JoinItems();
	}
}
