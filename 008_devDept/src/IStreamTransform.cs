using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;

[ProxyType(typeof(DelegateMarshaller))]
internal interface IStreamTransform : IComCallback, IDisposable
{
	/// <summary>
	/// The returned stream stands in for the one passed, for the given mode and name.
	/// </summary>
	System.IO.Stream Transform(StreamMode mode, string name, System.IO.Stream stream);

	/// <summary>
	/// Receives a stream so that work on it can be completed.
	/// </summary>
	void Finish(System.IO.Stream stream);
}
