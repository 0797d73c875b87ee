/// <summary>
/// Holds one string value that can be read and replaced.
/// </summary>
internal interface ILabelHolder
{
	string GetValue();
	void SetValue(string value);
}
