/*
 * Fixed-size circular buffer with a single cursor at the next write slot. Add writes there and
 * moves ahead, overwriting old items once full. Advance steps back, Forward steps ahead, and Peek
 * reads the slot behind without moving.
 */
using System;

internal class RingBuffer<T> : IDisposable
{
	protected readonly T[] Items;

	private int position;

	public RingBuffer(int capacity)
	{
		Items = new T[capacity];
	}

	public virtual void Add(T item)
	{
		Items[position] = item;
		// Wraps after the last slot; with capacity 3, positions run 0, 1, 2, 0.
		position = (position + 1) % Items.Length;
	}

	public virtual T Advance()
	{
		position = PreviousIndex();
		return Items[position];
	}

	public virtual T Forward()
	{
		position = (Items.Length + position + 1) % Items.Length;
		return Items[position];
	}

	public void ReplacePrevious(T item)
	{
		Items[PreviousIndex()] = item;
	}

	public virtual T Peek()
	{
		return Items[PreviousIndex()];
	}

	private int PreviousIndex()
	{
		// Adding Length keeps the operand non-negative, so position 0 maps to the last slot:
		// (3+0-1)%3 = 2.
		return (Items.Length + position - 1) % Items.Length;
	}

	public void Dispose()
	{
		if (Items?.Length == 0)
			return;

		// Only the first slot's type is checked, and disposal stops at the first null slot.
		if (Items[0] is IDisposable)
		{
			foreach (T item in Items)
			{
				IDisposable disposable = (IDisposable)item;
				if (disposable == null)
					break;
				disposable.Dispose();
			}
		}
	}
}
