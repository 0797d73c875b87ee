/// <summary>
/// Forwards every call to ResourceLoader.GetContext(), passing the resource stream and a fixed key
/// string. ResolveId and EncodeBool get int tokens back, and GetBoolValue gets a bool, passing
/// false as the fallback. The static constructor runs a separate initializing call before the first
/// use of any member.
/// </summary>
internal static class ValueProxy
{
	static ValueProxy()
	{
		Initialize();
	}

	public static int ResolveId(string id)
	{
		object[] args = new object[1] { id };
		return (int)ResourceLoader.GetContext().ekp(ResourceLoader.GetResourceStream(), "qYTIO(B==2", args);
	}

	public static bool GetBoolValue(int? state)
	{
		return ReadBool(state, fallback: false);
	}

	private static void Initialize()
	{
		ResourceLoader.GetContext().ehy(ResourceLoader.GetResourceStream(), "qYT@L)ZTa6", null);
	}

	public static int EncodeBool(bool flag)
	{
		object[] args = new object[1] { flag };
		return (int)ResourceLoader.GetContext().ekp(ResourceLoader.GetResourceStream(), "qYT\"BS,`Eb", args);
	}

	private static bool ReadBool(int? state, bool fallback)
	{
		object[] args = new object[2] { state, fallback };
		return (bool)ResourceLoader.GetContext().ekp(ResourceLoader.GetResourceStream(), "qYT+EIK06D", args);
	}
}
