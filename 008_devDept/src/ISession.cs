/// <summary>
/// Session interface with a fixed COM Guid; adds Close beside IDisposable's Dispose.
/// </summary>
[System.Runtime.InteropServices.Guid("dbf2e947-8e6c-4254-9eee-7738f71386c9")]
[ProxyType(typeof(NativeServiceRegistry))]
internal interface ISession : IComCallback, System.IDisposable
{
	void Close();
}
