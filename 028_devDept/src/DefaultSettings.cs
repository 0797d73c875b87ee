using System;

internal static class DefaultSettings
{
	public static readonly byte DefaultCode = 11;
	public static readonly byte? OptionalCode = null;
	private static readonly bool firstFlag = false;
	private static readonly bool secondFlag = false;
	/// <summary>
	/// The command's action does nothing, so invoking it has no effect.
	/// </summary>
	private static readonly Command handler = new Command(StringResolver.GetString(-436585885), new Action<DragContext>(IgnoreEvent));

	public static bool GetFirstFlag()
	{
		return firstFlag;
	}

	public static bool GetSecondFlag()
	{
		return secondFlag;
	}

	public static Command GetHandler()
	{
		return handler;
	}

	public static void IgnoreEvent(DragContext context)
	{
	}
}
