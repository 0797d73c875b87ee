/// <summary>
/// Reads and writes a single int level through paired get and set methods.
/// </summary>
internal interface ILevelCounter
{
	int GetLevel();

	void SetLevel(int level);
}
