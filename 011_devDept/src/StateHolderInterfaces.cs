internal interface IStateNotifier
{
	void Notify();
}

/// <summary>
/// Release ends the holder's use; callers should not read Current after it.
/// </summary>
internal interface IStateHolder
{
	bool IsActive();
	object Current();
	void Release();
}

/// <summary>
/// The new Current hides the object-returning one to give a typed result, so implementations must
/// return the same item from both.
/// </summary>
internal interface ICurrentItem<T> : IStateHolder, IStateNotifier
{
	new T Current();
}

internal interface IStateHolderProvider
{
	IStateHolder CreateStateHolder();
}

/// <summary>
/// Returns a typed cursor instead of IEnumerator, so foreach does not apply; callers iterate by
/// hand and call Release.
/// </summary>
internal interface IStateIterable<T> : IStateHolderProvider
{
	ICurrentItem<T> GetEnumerator();
}
