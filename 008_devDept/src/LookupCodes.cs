/// <summary>
/// Each method asks the ResourceLoader context to evaluate the resource stream with a fixed key
/// string and unboxes the result as an int, which throws InvalidCastException unless the result is
/// a boxed int.
/// </summary>
internal static class LookupCodes
{
	public static int GetCodeOne()
	{
		return (int)ResourceLoader.GetContext().Evaluate(ResourceLoader.GetResourceStream(), "qYT4HXT/4s", null);
	}

	public static int GetCodeTwo()
	{
		return (int)ResourceLoader.GetContext().Evaluate(ResourceLoader.GetResourceStream(), "qYT4HA,lK*", null);
	}

	public static int GetCodeThree()
	{
		return (int)ResourceLoader.GetContext().Evaluate(ResourceLoader.GetResourceStream(), "qYT4H(B==2", null);
	}
}
