/// <summary>
/// Has a single Reset method with no parameters; each implementer decides what it restores.
/// </summary>
internal interface IResettable
{
	void Reset();
}
