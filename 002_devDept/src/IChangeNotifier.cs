/// <summary>
/// Registers and removes ItemChangedHandler observers, and offers a Reset call.
/// </summary>
internal interface IChangeNotifier
{
	void Subscribe(ItemChangedHandler observer);
	void Unsubscribe(ItemChangedHandler observer);
	void Reset();
}
