using System;
using System.Runtime.InteropServices;

/// <summary>
/// The Guid is the interface identity used for lookup; changing it breaks any existing match on
/// this identity.
/// </summary>
[Guid("dbf2e947-8e6c-4254-9eee-7738f71386c9")]
[ProxyStub(typeof (CallableWrapper))]
internal interface IRefreshable : IHandleProvider, IDisposableChain, IDisposable
{
  void Refresh();
}
