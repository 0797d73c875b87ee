/*
 * Fills a new array with default-constructed instances, and disposes each non-null element of an
 * array.
 */
using System;

static class InstanceArrayHelper
{
	public static T[] CreateArray<T>(int length) where T : new()
	{
		T[] array = new T[length];
		for (int i = 0; i < length; ++i)
		{
			array[i] = new T();
		}
		return array;
	}


	public static void DisposeAll<T>(T[] arrayToCleanUp) where T : IDisposable
	{
		foreach (T t in arrayToCleanUp)
		{
			if (t != null)
				t.Dispose();
		}
	}
}
