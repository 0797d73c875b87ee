/*
 * Wraps a read-only sequence of Expression2 items. While copying, it folds each pair of
 * ArgumentNodes followed by the reference operator into one PdfReference. The count is taken once
 * from the folded list, and equality compares two lists item by item in order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;

internal sealed class ExpressionList : IEquatableLookup<System.Collections.Generic.IReadOnlyList<Expression2>>, Expression2, IEquatable<Expression2>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly IReadOnlyList<Expression2> elements;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly int count;

	public ExpressionList(IReadOnlyList<Expression2> items)
	{
		if (items == null) throw new ArgumentNullException(StringTable.plg(-909058015));

		var newItems = new List<Expression2>(items.Count);
		for (int i = 0; i < items.Count; ++i)
		{
			var item = items[i];

			// An operator token that follows two ArgumentNodes replaces both with one PdfReference
			// built from them. For example, [a, b, R] becomes [PdfReference(a, b)]. The check
			// looks at the input items, not at newItems.
			if (i >= 2 && item == OperatorToken.Reference && items[i - 1] is ArgumentNode sr1 && items[i - 2] is ArgumentNode sr2)
			{
				newItems.RemoveRange(newItems.Count - 2, 2);
				// The earlier of the two nodes supplies the long part of the key, and the later
				// one the int part.
				newItems.Add(new PdfReference(new CompositeKey(sr2.GetLong(), sr1.GetInt())));
			}
			else
			{
				newItems.Add(item);
			}
		}
		elements = newItems;
		count = GetItem().Count;
	}

	public IReadOnlyList<Expression2> GetItem()
	{
		return elements;
	}

	public int Count()
	{
		return count;
	}

	[IndexerName("Item")]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Expression2 this[int index] => GetItem()[index];

	/// <summary>
	/// Items are joined by a comma and a space, with a space before the closing bracket: items a
	/// and b give the table prefix, then "a, b ]". An empty list gives the prefix followed by "]".
	/// </summary>
	public override string ToString()
	{
		var sb = new StringBuilder(StringTable.plg(-909058028));
		for (int i = 0; i < GetItem().Count; ++i)
		{
			var item = GetItem()[i];
			sb.Append(item);
			if (i < GetItem().Count - 1)
			{
				sb.Append(',');
			}
			sb.Append(' ');
		}
		sb.Append(']');
		return sb.ToString();
	}

	public bool Equals(Expression2 other)
	{
		// A reference match returns true at once; otherwise only another ExpressionList of the
		// same count, whose items are each Equal at the same index, matches.
		if (this == other) return true;

		if (!(other is ExpressionList otherList)) return false;

		if (otherList.Count() != Count()) return false;

		for (int i = 0; i < Count(); ++i)
		{
			if (!GetItem()[i].Equals(otherList[i])) return false;
		}

		return true;
	}
}
