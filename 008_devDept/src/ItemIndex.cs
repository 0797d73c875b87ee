using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds screen bounds, an active flag, the current item, pending points and two buffer queues.
/// Item lookups by int or string key go to the delegates passed in.
/// </summary>
internal sealed class ItemIndex
{
	private readonly Func<int, IReadOnlyList<ContentElement>> intLookup;

	private readonly Func<string, IReadOnlyList<ContentElement>> stringLookup;

	private readonly IReadOnlyDictionary<int, RequestKey.IndexEntry> lookupTable;

	private double left;

	private double top;

	private double right;

	private double bottom;

	private bool isActive;

	private List<ContentElement> items = new List<ContentElement>();

	private readonly BufferQueue primaryBuffer = new BufferQueue();

	private readonly BufferQueue secondaryBuffer = new BufferQueue();

	private Point2D2 currentItem;

	private readonly List<Point2D2> pending = new List<Point2D2>();

	/// <summary>
	/// All three arguments are required; a null one throws at once rather than on first lookup.
	/// </summary>
	public ItemIndex(IReadOnlyDictionary<int, RequestKey.IndexEntry> lookupTable, Func<int, IReadOnlyList<ContentElement>> intLookup, Func<string, IReadOnlyList<ContentElement>> stringLookup)
	{
		this.intLookup = intLookup ?? throw new ArgumentNullException(ResourceStrings.GetString(984707520 /*0x3addf500*/));
		this.stringLookup = stringLookup ?? throw new ArgumentNullException(ResourceStrings.GetString(984707573 /*0x3addf535*/));
		this.lookupTable = lookupTable ?? throw new ArgumentNullException(ResourceStrings.GetString(984707566 /*0x3addf52e*/));
	}

	public IReadOnlyDictionary<int, RequestKey.IndexEntry> GetLookupTable()
	{
		return lookupTable;
	}

	public double GetLeft()
	{
		return left;
	}

	public void SetLeft(double value)
	{
		left = value;
	}

	public double GetTop()
	{
		return top;
	}

	public void SetTop(double value)
	{
		top = value;
	}

	public double GetRight()
	{
		return right;
	}

	public void SetRight(double value)
	{
		right = value;
	}

	public double GetBottom()
	{
		return bottom;
	}

	public void SetBottom(double value)
	{
		bottom = value;
	}

	public bool GetIsActive()
	{
		return isActive;
	}

	public void SetIsActive(bool value)
	{
		isActive = value;
	}

	public List<ContentElement> GetItems()
	{
		return items;
	}

	private void SetItems(List<ContentElement> value)
	{
		items = value;
	}

	public Point2D2 GetCurrentItem()
	{
		return currentItem;
	}

	public void SetCurrentItem(Point2D2 value)
	{
		currentItem = value;
	}

	public BufferQueue GetPrimaryBuffer()
	{
		return primaryBuffer;
	}

	public BufferQueue GetSecondaryBuffer()
	{
		return secondaryBuffer;
	}

	public List<Point2D2> GetPending()
	{
		return pending;
	}

	/// <summary>
	/// Points build up until ClearPending. Nothing here removes duplicates.
	/// </summary>
	public void Enqueue(Point2D2 point)
	{
		GetPending().Add(point);
	}

	public IReadOnlyList<ContentElement> Fetch(int id)
	{
		return intLookup(id);
	}

	public IReadOnlyList<ContentElement> Fetch(string id)
	{
		return stringLookup(id);
	}

	/// <summary>
	/// Stores a copy, so later changes to the caller's list do not show here. A null argument
	/// throws from ToList.
	/// </summary>
	public void ReplaceItems(IReadOnlyList<ContentElement> newItems)
	{
		SetItems(newItems.ToList() ?? throw new ArgumentNullException(ResourceStrings.GetString(984707555 /*0x3addf523*/)));
	}

	public void ClearPending()
	{
		GetPending().Clear();
	}
}
