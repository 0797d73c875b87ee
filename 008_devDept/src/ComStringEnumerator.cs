/*
 * Adapts a COM IEnumString into IEnumerator<string>. The object is also its own IEnumerable, so
 * every GetEnumerator call returns this same instance and shares one position. Reset forwards to
 * the COM enumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

sealed class ComStringEnumerator : IEnumerator<string>, IEnumerable<string>, IDisposable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	readonly IEnumString enumStrings;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	string current;

	public ComStringEnumerator(IntPtr nativeString)
	{
		enumStrings = (IEnumString)Marshal.GetObjectForIUnknown(nativeString);
	}

	public void Dispose() { }

	public unsafe bool MoveNext()
	{
		var strings = new string[1];
		int num;

		// Fetches one string per call. Success means Next returned the value of
		// ResourceOwner.adop.adpd(); any other result ends the walk and sets Current to null.
		var numFetched = enumStrings.Next(1, strings, new IntPtr(&num));
		var result = numFetched == ResourceOwner.adop.adpd();
		current = result ? strings[0] : null;

		return result;
	}

	public void Reset() => enumStrings.Reset();

	public string Current => current;
	object IEnumerator.Current => Current;

	public IEnumerator<string> GetEnumerator() => this;
	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
