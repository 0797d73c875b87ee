/*
 * Provides small StringBuilder and List helpers. The two list helpers throw ArgumentNullException
 * for a null list instead of treating it as empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.IsolatedStorage;
using System.Runtime.InteropServices;
using System.Windows;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal static class CollectionHelpers
{
	/// <summary>
	/// Appends text from start to its end. When start equals text.Length, nothing is appended.
	/// </summary>
	internal static StringBuilder AppendTail(StringBuilder builder, string text, int start)
	{
		return builder.Append(text, start, text.Length - start);
	}

	/// <summary>
	/// For an empty list this returns default(T), which is null for reference types.
	/// </summary>
	internal static T FirstOrDefaultChecked<T>(List<T> list)
	{
		if (list == null)
		{
			throw new ArgumentNullException();
		}
		if (list.Count > 0)
		{
			return list[0];
		}
		return default(T);
	}

	internal static bool HasItems<T>(List<T> list)
	{
		if (list == null)
		{
			throw new ArgumentNullException();
		}
		return list.Count != 0;
	}
}
