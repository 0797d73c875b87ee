/// <summary>
/// Checks whether a string of content passes this validator's test.
/// </summary>
internal interface IPathValidator
{
	bool IsValid(string content);
}
