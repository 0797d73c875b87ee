using System;

using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Windows.Forms;

/// <summary>
/// Strongly typed collection of named items.
/// </summary>
[Serializable]
sealed internal class NamedItemCollection : ObjectListBase
{
	/// <summary>
	/// Initializes a new, empty instance of the collection.
	/// </summary>
	public NamedItemCollection()
	{
	}

	/// <summary>
	/// Gets or sets the item at the specified index.
	/// </summary>
	public dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd this[int index]
	{
		get { return ( this.sjc()[index] as dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd ); }
		set { sjc()[index] = value; }
	}

	/// <summary>
	/// Gets the item with the specified name.
	/// </summary>
	public dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd this[string name]
	{
		// Matching is by the int id made from the name, not by string compare, so two names giving
		// the same id find the same item.
		get 
		{
			int id = ExceptionDetailsFormatter.fso(name);
			// Linear scan, the first item with that id wins; later items sharing an id are never
			// returned here.
			foreach(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd f in this)
			{
				if(f.rqu() == id)
					return f;
			}
			// Null means no item has the id; callers must check before use.
			return null;
		}
	}
	
	/// <summary>
	/// Adds an item to the collection.
	/// </summary>
	/// <param name="value">The item to add to the collection.</param>
	/// <returns>The index at which the new element was inserted.</returns>
	public int AddEntry(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd value)
	{
		// No check for duplicate ids is made, so an item whose id is already present is still
		// added.
		return (sjc().Add(value));
	}
	
	/// <summary>
	/// Copies the elements of an array to the end of the collection.
	/// </summary>
	/// <param name='values'>An array containing the objects to add to the collection.</param>
	public void AddRange(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd[] values)
	{
		if(values == null)
			return;

		// Null entries in the array are added as they are, without a check.
		foreach(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd item in values)
			AddEntry(item);
	}
	
	/// <summary>
	/// Adds the contents of another <see cref='NamedItemCollection'/> to the end of the collection.
	/// </summary>
	/// <param name='values'>A <see cref='NamedItemCollection'/> containing the objects to add to the collection.</param>
	public void AddRange(NamedItemCollection values)
	{
		if(values == null)
			return;

		// Passing this same collection would enumerate it while adding to it.
		foreach(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd item in values)
			AddEntry(item);
	}
	
	/// <summary>
	/// Inserts an item into the collection at the specified index.
	/// </summary>
	/// <param name="index">The zero-based index where <paramref name='value'/> should be inserted.</param>
	/// <param name="value">The item to insert.</param>
	public void InsertEntry(int index, dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd value)
	{
		sjc().Insert(index, value);
	}
	
	/// <summary>Removes a specific item from the collection.</summary>
	/// <param name="value">The item to remove from the collection.</param>
	public void RemoveEntry(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd value)
	{
		// Removes by equality of the item itself, not by name.
		sjc().Remove(value);
	}
	
	/// <summary>Copies the collection values to a one-dimensional <see cref='System.Array'/> instance at the specified index.</summary>
	/// <param name="array">The one-dimensional <see cref='System.Array'/> that is the destination of the values copied from the collection.</param>
	/// <param name="index">The index in <paramref name='array'/> where copying begins.</param>
	public void CopyEntriesTo(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd[] array, int index)
	{
		sjc().CopyTo(array, index);
	}
	
	/// <summary>Returns the index of an item in the collection.</summary>
	/// <param name="value">The item to locate in the collection.</param>
	/// <returns>The index of <paramref name='value'/> in the collection, if found; otherwise, -1.</returns>
	public int IndexOfEntry(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd value)
	{
		return sjc().IndexOf(value);
	}
	
	/// <summary>
	/// Gets a value indicating whether the collection contains the specified item.
	/// </summary>
	/// <param name="value">The item to locate.</param>
	/// <returns><see langword="true"/> if the item is contained in the collection; 
	/// otherwise, <see langword="false"/>.</returns>
	public bool ContainsEntry(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd value)
	{
		return sjc().Contains(value);
	}
}
