/*
 * A COM-style interface that is identified by its Guid attribute, with a proxy built by
 * ProxyStubFactory. Read and Write take a native pointer and a count, and return an int.
 */
using System;
using System.Runtime.InteropServices;

[Guid("0c733a30-2a1c-11ce-ade5-00aa0044773d")]
[ProxyStub(typeof(ProxyStubFactory))]
internal interface IStreamBuffer : IHandleProvider, IDisposableChain, IDisposable
{
	int Read(IntPtr buffer, int count);

	int Write(IntPtr buffer, int count);
}
