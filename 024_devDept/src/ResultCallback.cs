/// <summary>
/// A callback that gets the sender and must assign a T to its out parameter before it returns.
/// </summary>
internal delegate void ResultCallback<T>(object sender, out T result);
