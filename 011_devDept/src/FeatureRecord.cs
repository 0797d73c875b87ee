/// <summary>
/// A plain holder that pairs a string Key with a string Value.
/// </summary>
internal sealed class FeatureRecord
{
	public string Key;

	public string Value;

	public FeatureRecord()
	{
	}
}
