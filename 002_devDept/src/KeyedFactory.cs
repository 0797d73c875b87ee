/*
 * Builds a KeyedComparer from a key selector, letting the compiler infer TKey from the lambda.
 */
using System;

internal static class KeyedFactory<T>
{
	public static KeyedComparer<T, TKey> CreateIndex<TKey>(Func<T, TKey> keySelector)
	{
		return new KeyedComparer<T, TKey>(keySelector);
	}
}
