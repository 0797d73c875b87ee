/// <summary>
/// Holds three independent strings that the constructor stores through the setters; each can be
/// read or replaced later, and none is checked for null.
/// </summary>
sealed class CacheEntry
{
	string first;
	string second;
	string third;

	public CacheEntry(string first, string second, string third)
	{
		SetFirst(first);
		SetSecond(second);
		SetThird(third);
	}

	public string GetFirst() => first;
	public void SetFirst(string value) => first = value;

	public string GetSecond() => second;
	public void SetSecond(string value) => second = value;

	public string GetThird() => third;
	public void SetThird(string value) => third = value;
}
