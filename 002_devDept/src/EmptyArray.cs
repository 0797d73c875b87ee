using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

/// <summary>
/// One shared zero-length array per element type, so callers must not rely on getting a fresh
/// instance.
/// </summary>
internal static class EmptyArray<T>
{
	private static readonly T[] empty = new T[0];

	public static T[] Get()
	{
		return empty;
	}
}
