/*
 * Extension helpers that parse and format floating-point numbers with one fixed NumberFormatInfo,
 * parse enum names and run small generic utilities.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

internal static class NumberParser
{
	private static NumberFormatInfo numberFormat;
	static NumberParser()
	{
		// A new NumberFormatInfo is culture-independent, so parsing and formatting ignore the
		// current culture; only the decimal separator is replaced.
		numberFormat = new NumberFormatInfo();
		numberFormat.NumberDecimalSeparator = StringResources.GetString(923163917);
	}
	public static double ParseDouble(this string @this)
	{
		return double.Parse(@this, numberFormat);
	}
	public static float ParseFloat(this string @this)
	{
		return float.Parse(@this, numberFormat);
	}
	public static string ToInvariantString(this double @this)
	{
		return @this.ToString(numberFormat);
	}
	public static string ToInvariantString(this float @this)
	{
		return @this.ToString(numberFormat);
	}
	public static void ParseEnumInto<T>(this string @this, ref T t)
	{
		// The enum type comes from the runtime type of t, so t must already hold a value; an
		// unknown name makes Enum.Parse throw.
		t = (T)Enum.Parse(t.GetType(), @this);
	}
	public static T ParseEnum<T>(this string @this)
	{
		return (T)Enum.Parse(typeof(T), @this);
	}
	public static void ForEachItem<T>(this IEnumerable<T> @this, Action<T> the)
	{
		foreach (var item in @this)
		{
			the(item);
		}
	}
	public static void Swap<T>(ref T tL, ref T tR)
	{
		var tttemp = tL;
		tL = tR;
		tR = tttemp;
	}
}
