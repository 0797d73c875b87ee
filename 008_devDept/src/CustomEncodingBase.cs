/*
 * Abstract Encoding base with a protected constructor and one shared DefaultEncodingImpl instance
 * that is hidden from the debugger.
 */
using System.Diagnostics;
using System.Text;

internal abstract class CustomEncodingBase : Encoding
{
	protected CustomEncodingBase()
	{

	}
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly DefaultEncodingImpl DefaultInstance = new DefaultEncodingImpl();
}
