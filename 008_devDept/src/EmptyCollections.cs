/// <summary>
/// One shared zero-length array per T. Having no elements, it cannot be changed by callers.
/// </summary>
internal static class EmptyCollections<T>
{
	#region Static Fields

	private static readonly T[] Instance = new T[0];

	#endregion

	#region Static Methods

	public static T[] GetEmpty()
	{
		return Instance;
	}

	#endregion
}
