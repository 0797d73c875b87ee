/*
 * Checks every element of a sequence against one condition through the Assert helpers, so a caller
 * can validate a whole collection with one call. Each method first asserts that the sequence
 * itself is non-null. It then walks the sequence with an explicit enumerator and hands each
 * element, with the caller's names or bounds, to a single Assert method. An empty sequence runs no
 * per-element check, so only the null check applies. The enumerator is disposed in a finally block
 * however the loop exits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Makes the debugger step over these methods instead of into them.
/// </summary>
[DebuggerStepThrough]
internal static class EnumerableAssertions
{
	public static void AssertAllNotNull<T>(IEnumerable<T> collection, string item, string collection_name)
	{
		// The sequence is checked before GetEnumerator, which would otherwise be called on a null
		// reference.
		Assert.NotNull(collection, MessageCatalog.GetString(-1628379917));
		IEnumerator<T> enumerator = collection.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				// Assigning to object boxes the element: a value type T gives a non-null box,
				// except a Nullable with no value, which boxes to null.
				object obj = enumerator.Current;
				Assert.NotNull(obj, item, collection_name);
			}
		}
		finally
		{
			if (enumerator != null)
			{
				enumerator.Dispose();
			}
		}
	}

	public static void AssertAllTrue(IEnumerable<bool> collection, string item, Func<int, string> collection_name)
	{
		Assert.NotNull(collection, MessageCatalog.GetString(-1628379917));
		// Counts the elements so that each assertion can name the position it checked.
		int j = 0;
		IEnumerator<bool> enumerator = collection.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				bool current = enumerator.Current;
				// The name is built for each element from its index, so the third element gets
				// collection_name(2). A null delegate gives null, which the next line turns into
				// an empty string.
				string message = (collection_name == null) ? null : collection_name(j);
				Assert.IsTrue(current, item, message ?? string.Empty);
				j++;
			}
		}
		finally
		{
			if (enumerator != null)
			{
				enumerator.Dispose();
			}
		}
	}

	public static void AssertAllGreaterThan<TValue>(IEnumerable<TValue> collection, TValue lo_bound, string collection_name) where TValue : IComparable<TValue>
	{
		Assert.NotNull(collection, MessageCatalog.GetString(-1628379917));
		IEnumerator<TValue> enumerator = collection.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				TValue item = enumerator.Current;
				// Every element is compared with the same lower bound, with the element passed
				// first and the bound second.
				Assert.GreaterThan(item, lo_bound, collection_name);
			}
		}
		finally
		{
			if (enumerator != null)
			{
				enumerator.Dispose();
			}
		}
	}

	public static void AssertAllGreaterThanOrEqual<TValue>(IEnumerable<TValue> collection, TValue lo_bound, string collection_name) where TValue : IComparable<TValue>
	{
		Assert.NotNull(collection, MessageCatalog.GetString(-1628379917));
		IEnumerator<TValue> enumerator = collection.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				TValue item = enumerator.Current;
				Assert.GreaterThanOrEqualTo(item, lo_bound, collection_name);
			}
		}
		finally
		{
			if (enumerator != null)
			{
				enumerator.Dispose();
			}
		}
	}

	public static void AssertAllLessThan<TValue>(IEnumerable<TValue> collection, TValue up_bound, string collection_name) where TValue : IComparable<TValue>
	{
		Assert.NotNull(collection, MessageCatalog.GetString(-1628379917));
		IEnumerator<TValue> enumerator = collection.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				TValue item = enumerator.Current;
				Assert.LessThan(item, up_bound, collection_name);
			}
		}
		finally
		{
			if (enumerator != null)
			{
				enumerator.Dispose();
			}
		}
	}

	public static void AssertAllLessThanOrEqual<TValue>(IEnumerable<TValue> collection, TValue up_bound, string collection_name) where TValue : IComparable<TValue>
	{
		Assert.NotNull(collection, MessageCatalog.GetString(-1628379917));
		IEnumerator<TValue> enumerator = collection.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				TValue item = enumerator.Current;
				Assert.LessThanOrEqualTo(item, up_bound, collection_name);
			}
		}
		finally
		{
			if (enumerator != null)
			{
				enumerator.Dispose();
			}
		}
	}

	public static void AssertAllEqualTo<TValue>(IEnumerable<TValue> collection, TValue expected, string collection_name) where TValue : IComparable<TValue>
	{
		Assert.NotNull(collection, MessageCatalog.GetString(-1628379917));
		IEnumerator<TValue> enumerator = collection.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				TValue item = enumerator.Current;
				// One expected value is used for every element, so each element is compared with
				// that single value.
				Assert.EqualTo(item, expected, collection_name);
			}
		}
		finally
		{
			if (enumerator != null)
			{
				enumerator.Dispose();
			}
		}
	}

	public static void AssertAllInRange<TValue>(IEnumerable<TValue> collection, TValue low_bound, TValue up_bound, string collection_name) where TValue : IComparable<TValue>
	{
		Assert.NotNull(collection, MessageCatalog.GetString(-1628379917));
		IEnumerator<TValue> enumerator = collection.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				TValue item = enumerator.Current;
				// Both bounds are passed through unchanged for each element, and the range check
				// is left to Assert.Between.
				Assert.Between(item, low_bound, up_bound, collection_name);
			}
		}
		finally
		{
			if (enumerator != null)
			{
				enumerator.Dispose();
			}
		}
	}
}
