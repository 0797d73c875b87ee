/*
 * Keeps doubles in a list that serves as both stack and queue. Push appends, Pop takes from the
 * end and Dequeue takes from the front. Pop and Dequeue throw InvalidOperationException when the
 * list is empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
internal sealed class DoubleStack
{
	private readonly List<double> items = new();
	public DoubleStack()
	{
	}
	public int GetCount()
	{
		return items.Count;
	}
	public bool HasItems()
	{
		return items.Count > 0;
	}
	public double Pop()
	{
		if (items.Count == 0)
		{
			throw new InvalidOperationException(StringTable.lha(873861289));
		}
		double num = items[items.Count - 1];
		items.RemoveAt(items.Count - 1);
		return num;
	}
	public double Dequeue()
	{
		if (items.Count == 0)
		{
			throw new InvalidOperationException(StringTable.lha(873861333));
		}
		double result = items[0];
		items.RemoveAt(0);
		return result;
	}
	public void Push(double value)
	{
		items.Add(value);
	}
	public double GetAt(int index)
	{
		// Any negative index returns the last item rather than counting back from the end, so -1
		// and -5 give the same value.
		if (index < 0)
		{
			return items[items.Count - 1];
		}
		return items[index];
	}
	public void Clear()
	{
		items.Clear();
	}
	public override string ToString()
	{
		return string.Join(StringTable.lha(873906206), items.Select((double a) => a.ToString(CultureInfo.InvariantCulture)));
	}
}
