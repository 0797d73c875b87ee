/// <summary>
/// Holds an object value, with a lock query and a Reset method.
/// </summary>
internal interface IValueHolder
{
    bool IsLocked();
    object GetHeldValue();
    void Reset();
}
