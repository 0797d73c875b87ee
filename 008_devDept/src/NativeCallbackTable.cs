/*
 * Native-callable object sharing one static callback table across all instances. Its requested
 * count of zero still yields the two fixed callback slots.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

partial class NativeCallbackTable : ComUnknownBase
{
	public NativeCallbackTable()
	{
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	static readonly CallbackEntries callbackEntries = new CallbackEntries(0);

	[SpecialName]
	protected override CallbackTable __ne96c6dceaffe2cb94e6eff4e()
	{
		return callbackEntries;
	}
}
