using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// List of items that can also be looked up by a numeric value parsed from a name string.
/// </summary>
[Serializable]
internal sealed class NamedItemCollection : ItemListBase
{
	public NamedItemCollection()
	{
	}
	[IndexerName("Item")]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd this[int index]
	{
		get
		{
			return GetInnerList()[index] as dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd;
		}
		set
		{
			GetInnerList()[index]=value;
		}
	}
	[IndexerName("Item")]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd this[string name]
	{
		get
		{
			// The name is reduced to a number, and the first item whose alle() matches it is
			// returned; null is returned if none matches.
			int num=SupportUtilities.ParseDigits(name);
			foreach( dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd item in this )
				if( item.alle()==num )
					return item;
			return null;
		}
	}
	public int AddItem(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd item)
	{
		return GetInnerList().Add(item);
	}
	public void AddRange(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd[] items)
	{
		if( items==null )
			return;
		foreach( dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd item in items )
			AddItem(item);
	}
	public void AddRange(NamedItemCollection items)
	{
		if( items==null )
			return;
		foreach( dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd item in items )
			AddItem(item);
	}
	public void InsertItem(int index, dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd item)
	{
		GetInnerList().Insert(index, item);
	}
	public void RemoveItem(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd item)
	{
		GetInnerList().Remove(item);
	}
	public void CopyTo3(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd[] array, int index)
	{
		GetInnerList().CopyTo(array, index);
	}
	public int IndexOfItem(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd item)
	{
		return GetInnerList().IndexOf(item);
	}
	public bool ContainsItem(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd item)
	{
		return GetInnerList().Contains(item);
	}
}
