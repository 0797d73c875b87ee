/// <summary>
/// A managed object that native code calls back: it keeps the proxy that gives native code its
/// interface pointers, so the proxy is made once per object.
/// </summary>
internal interface IComCallback
{
	object GetProxy();

	void SetProxy(object proxy);
}
