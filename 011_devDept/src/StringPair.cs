/// <summary>
/// Holds a pair of strings, the name in First and the body in Second.
/// </summary>
internal sealed class StringPair
{
	public string First;

	public string Second;

	public StringPair(string name, string body)
	{
		First = name;
		Second = body;
	}
}
