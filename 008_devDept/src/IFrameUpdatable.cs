/// <summary>
/// Contract for objects exposing a parameterless Update that returns nothing.
/// </summary>
internal interface IFrameUpdatable
{
	void Update();
}
