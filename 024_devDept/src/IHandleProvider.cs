using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
/// <summary>
/// This Guid is the COM IUnknown identifier. QueryHandle, GetRefCount and Release follow the query
/// and reference-count roles of that interface.
/// </summary>
[Guid("00000000-0000-0000-C000-000000000046")]
internal interface IHandleProvider : IDisposableChain, System.IDisposable
{
    ComInterface2 QueryHandle(ref Guid interfaceId, out nint handle);

    int GetRefCount();

    int Release();
}
