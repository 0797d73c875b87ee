/*
 * Holds static defaults: a priority of 11 and an unset optional priority. Its debug and trace
 * flags stay false because nothing here assigns them, and its named handler has a callback that
 * does nothing.
 */
using System.Diagnostics.CodeAnalysis;
using devDept.Geometry;

internal static class Defaults3
{
	public static readonly byte DefaultPriority = 11;
	public static readonly byte? OptionalPriority = default(byte?);
	private static readonly bool debugEnabled;
	private static readonly bool traceEnabled;
	private static readonly NamedHandler defaultOption = new NamedHandler(ResourceStrings.GetString(984688145), NoOpHandler);

	public static bool IsDebugEnabled()
	{
		return debugEnabled;
	}

	public static bool IsTraceEnabled()
	{
		return traceEnabled;
	}

	public static NamedHandler GetDefaultOption()
	{
		return defaultOption;
	}

	public static void NoOpHandler(ItemIndex windowId)
	{
	}
}
